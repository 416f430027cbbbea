/*
 * Reads a JSON sprite-sheet description and answers lookups of each sprite's pixel rectangle in
 * the atlas. Parse walks "frames", building one ImportSpriteData per entry keyed by its name
 * without image extension, then reads the atlas width and height from "meta"."size"; GetSpriteRect
 * reads the stored rectangles back.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using System.Text.RegularExpressions;

using JsonFx;
using JsonFx.Json;

public class GarbezaTexturePackerAtlas
{
    /// <summary>
    /// Public and not set by Parse; Init clears it and Dump prints it.
    /// </summary>
    public string m_atlasName = string.Empty;
    private int m_atlasSizeW;
    private int m_atlasSizeH;
    private Dictionary<string, ImportSpriteData> m_atlasData = new Dictionary<string, ImportSpriteData>();


    public GarbezaTexturePackerAtlas()
    {
        this.Init();
    }

    public void Init()
    {
        this.m_atlasName = string.Empty;
        this.m_atlasSizeW = 0;
        this.m_atlasSizeH = 0;
        this.m_atlasData.Clear();
    }

    /// <summary>
    /// Returns a new {x, y, w, h} array copied from the frame rectangle, or null when the name was
    /// never parsed, so callers must check for null.
    /// </summary>
    public int[] GetSpriteRect(string name)
    {
        int[] rect = new int[4];

        ImportSpriteData data;
        bool isSuccess = this.m_atlasData.TryGetValue(name, out data);

        if (isSuccess)
        {
            rect[0] = data.frame[0];
            rect[1] = data.frame[1];
            rect[2] = data.frame[2];
            rect[3] = data.frame[3];
        }
        else
        {
            rect = null;
        }

        return rect;
    }

    /// <summary>
    /// Adds to whatever is already stored without clearing it; call Init first to start over. Null
    /// or empty text is ignored.
    /// </summary>
    public void Parse(string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            return;
        }

        IDictionary root = (IDictionary)JsonReader.Deserialize(text);
        {
            IDictionary frames = (IDictionary)root["frames"];

            foreach (string key in frames.Keys)
            {
                IDictionary baseData = (IDictionary)frames[key];
                ImportSpriteData data = new ImportSpriteData();

                // A key such as "Icon.PNG" becomes "Icon"; two frames that reduce to the same name
                // make Add throw, since Dictionary.Add rejects duplicate keys.
                Regex reg = new Regex(".jpg$|.png$", RegexOptions.IgnoreCase);
                data.name = reg.Replace(key, string.Empty);

                IDictionary rect = (IDictionary)baseData["frame"];
                // Rectangles are stored in x, y, w, h order; sourceSize keeps only w and h.
                data.frame = new int[] { (int)rect["x"], (int)rect["y"], (int)rect["w"], (int)rect["h"] };

                data.rotated = (bool)baseData["rotated"];
                data.trimmed = (bool)baseData["trimmed"];

                IDictionary spriteSourceSize = (IDictionary)baseData["spriteSourceSize"];
                data.spriteSourceSize = new int[] { (int)spriteSourceSize["x"], (int)spriteSourceSize["y"], (int)spriteSourceSize["w"], (int)spriteSourceSize["h"] };

                IDictionary sourceSize = (IDictionary)baseData["sourceSize"];
                data.sourceSize = new int[] { (int)sourceSize["w"], (int)sourceSize["h"] };

                this.Add(data);
            }
        }

        {
            IDictionary meta = (IDictionary)root["meta"];
            IDictionary size = (IDictionary)meta["size"];
            // Width and height of the whole atlas, read after the frames and only printed by Dump.
            this.m_atlasSizeW = (int)size["w"];
            this.m_atlasSizeH = (int)size["h"];
        }
    }
    
    /// <summary>
    /// Calls to this method are dropped unless the CRYSTAL_DEBUG symbol is defined where they are
    /// made.
    /// </summary>
    [System.Diagnostics.Conditional("CRYSTAL_DEBUG")]
    public void Dump()
    {
        string text = string.Empty;

        text = string.Format("{0} > w = {1} , h = {2}", this.m_atlasName, this.m_atlasSizeW, this.m_atlasSizeH);
        Console.Log(text);

        foreach (KeyValuePair<string, ImportSpriteData> data in this.m_atlasData)
        {
        }
    }

    private void Add(ImportSpriteData sprite)
    {
        this.m_atlasData.Add(sprite.name, sprite);
    }

    /// <summary>
    /// One parsed atlas entry; only frame is read back by GetSpriteRect.
    /// </summary>
    private class ImportSpriteData
    {
        public string name = string.Empty;
        public int[] frame;
        public bool rotated;
        public bool trimmed;
        public int[] spriteSourceSize;
        public int[] sourceSize;

        [System.Diagnostics.Conditional("CRYSTAL_DEBUG")]
        public void Dump()
        {
            string text = string.Format("@@ {0} : x = {1}, y = {2}, w = {3}, h = {4}",
                this.name, this.frame[0], this.frame[1], this.frame[2], this.frame[3]);
            Console.Log(text);
        }
    }
};

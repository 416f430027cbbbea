/*
 * Serializable description of one AssetBundle: its name, version, hash and CRC, plus three
 * parallel lists that pair each asset path with its object and a texture no-auto-convert flag at
 * the same index. GetBundleFileName derives the bundle's file name. SortBundleObjectList reorders
 * all three lists together by path, so the pairing is kept.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// @brief AssetBundleの格納リストデータ
[Serializable]
public class GarbezaAssetBundleSetting {
    public string m_assetBundleName;
    /// <summary>
    /// Parallel to m_unityObject and m_noTexAutoConvert; index i in each describes the same asset.
    /// </summary>
    public List<string> m_unityObjectPath;
    public List<UnityEngine.Object> m_unityObject;
    public float m_versionInfo;
    public List<bool> m_noTexAutoConvert;
    public Rect m_listRect;
    public string m_originalConfigFile;
    public Hash128 m_bundleHash;
    public UInt32 m_bundleCrc;

    public GarbezaAssetBundleSetting() {
        m_assetBundleName = "NewAssetBundle";
        m_unityObjectPath = new List<string>();
        m_unityObjectPath.Clear();
        m_unityObject = new List<UnityEngine.Object>();
        m_unityObject.Clear();
        m_noTexAutoConvert = new List<bool>();
        m_noTexAutoConvert.Clear();
        m_versionInfo = 0.0f;
        m_bundleHash = new Hash128();
        m_bundleCrc = 0;
        m_listRect = new Rect();
        m_originalConfigFile = string.Empty;
    }

    /// @brief バンドルファイル名を取得
    public String GetBundleFileName() {
        String fileName = m_assetBundleName;
        // Only a name with no '.' at all gets the default extension: "chara" becomes "chara.bndl",
        // while "chara.dat" or "a.b" is returned unchanged.
        String[] tmp = m_assetBundleName.Split(new char[1] { '.' });
        if (tmp.Length <= 1) {
            fileName += ".bndl";
        }
        return fileName;
    }

    /// @brief 既存Bundleリスト内に存在しているかを判定
    public bool IsExistInBundleList(UnityEngine.Object target) {
        foreach (UnityEngine.Object obj in m_unityObject) {
            // Uses UnityEngine.Object equality, because both operands are typed as
            // UnityEngine.Object.
            if (obj == target) {
                return true;
            }
        }
        return false;
    }

    /// @brief UnityObjectPathをパスの文字列リストに従って 昇順にソートする
    public bool SortBundleObjectList() {
        List<string> pathes = new List<string>();
        List<UnityEngine.Object> objects = new List<UnityEngine.Object>();
        List<bool> flag = new List<bool>();
        pathes.Clear();
        objects.Clear();
        flag.Clear();
        // Snapshots of the three lists are taken before sorting; they are the lookup source for
        // moving objects and flags to each path's new index.
        foreach (UnityEngine.Object obj in m_unityObject) {
            objects.Add(obj);
        }
        foreach (string path in m_unityObjectPath) {
            pathes.Add(path);
        }
        foreach (bool f in m_noTexAutoConvert) {
            flag.Add(f);
        }

        // Only the path list is sorted, with the culture-sensitive String.Compare; the other two
        // lists are rearranged afterwards to match.
        m_unityObjectPath.Sort(delegate (string obj1, string obj2) {
            return String.Compare(obj1, obj2);
        });

        int index = 0;
        foreach (string path in m_unityObjectPath) {
            int foundIndex = -1;
            // Finds the first snapshot entry with an equal path, so duplicate paths all receive
            // the first one's object and flag. Example: paths [b, a] with objects [B, A] sort to
            // [a, b]; a is found at 1, so m_unityObject[0] becomes A, and b is found at 0, so
            // m_unityObject[1] becomes B.
            for (int n = 0; n < pathes.Count; n++) {
                if (String.Compare(path, pathes[n]) == 0) {
                    foundIndex = n;
                    break;
                }
            }
            if (foundIndex != -1) {
                // m_unityObject and m_noTexAutoConvert must be at least as long as
                // m_unityObjectPath, or these indexed writes throw.
                m_unityObject[index] = objects[foundIndex];
                m_noTexAutoConvert[index] = flag[foundIndex];
            }
            index++;
        }

        pathes.Clear();
        objects.Clear();
        flag.Clear();
        return true;
    }
}

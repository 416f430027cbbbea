/*
 * Reads and writes AssetBundle build settings as XML in two layouts. A list file is rooted at
 * AssetBundleLists and holds export options plus one AssetBundle element per bundle. A batch
 * config is rooted at AssetBundleConfigData and holds export options plus SettingFile entries that
 * name list files. LoadXMLFile tries the list layout and falls back to LoadConfigXMLFile, which
 * resolves the referenced files relative to the config and reads their bundles through the same
 * GetBundleSetting helper. Each private Get helper reads one element under a root path and
 * overwrites its ref argument only when that element is found.
 */
using UnityEngine;
using System.IO;
using System.Xml;
using System;
using System.Collections.Generic;



public class GarbezaAssetBundleSettingUtility {

    /// <summary>
    /// Member order fixes the index into exportTargetFlag (WebPlayer 0, iOS 1, Android 2, PC 3),
    /// and End bounds the read loop; names double as XML attribute names, so renaming one changes
    /// the file format.
    /// </summary>
    private enum BuildTargetName {
        WebPlayer = 0,
        iOS,
        Android,
        PC,
        End,
    }

    private enum UploadState {
        AutoUpload = 0,
    }

    private enum NodeName {
        Name = 0,
        ObjectPath,
        Version,
        noConvert,
    }

    private enum ElementName {
        AssetBundle,
        ExportPath,
        ExportTarget,
        UploadSetting,
        SettingFile,
        ExtraSetting
    }

    /// <summary>
    /// Indexes into extraFlag, which is read from ExtraSetting attributes; SaveXMLFile does not
    /// write it.
    /// </summary>
    private enum ExtraSetting {
        DXT = 0,
        ATC,
        PVR,
        OTHER,
        High,
        Low,
        End,
    }

    private readonly string xmlRoot = "AssetBundleLists";
    private readonly string configXmlRoot = "AssetBundleConfigData";

    public GarbezaAssetBundleSettingUtility() {

    }

    public bool SaveXMLFile(string XmlFile, List<GarbezaAssetBundleSetting> settings, string exportPath, bool[] exportTargetFlag,
        bool[] extraFlag, GarbezaResourceUploadSetting uploadState, bool forBatch) {
        XmlDocument doc = new XmlDocument();

       
        //Header
        XmlDeclaration xmldecl;
        xmldecl = doc.CreateXmlDeclaration("1.0", "UTF-8", null);
        XmlElement root;
        // The batch layout gets the config root, so LoadXMLFile will route the file to
        // LoadConfigXMLFile.
        if (forBatch)
        {
            root = doc.CreateElement(this.configXmlRoot);
        }
        else
        {
            root = doc.CreateElement(this.xmlRoot);
        }


        doc.AppendChild(xmldecl);
        doc.AppendChild(root);

        //ExportPath Setting
        XmlElement exportPathElement = doc.CreateElement(ElementName.ExportPath.ToString());
        exportPathElement.InnerText = exportPath;
        root.AppendChild(exportPathElement);

        //ExportTarget Setting
        XmlElement exportTargetElement = doc.CreateElement(ElementName.ExportTarget.ToString());
        // Stops before PC, so only WebPlayer, iOS and Android attributes are written, and never
        // more than the flag array holds.
        for (int i = 0; i < (int)BuildTargetName.PC; i++) {
            if (exportTargetFlag.Length <= i) {
                break;
            }
            exportTargetElement.SetAttribute(((BuildTargetName)i).ToString(), exportTargetFlag[i].ToString());
        }
        root.AppendChild(exportTargetElement);

        //Upload Setting
        XmlElement uploadStateElement = doc.CreateElement(ElementName.UploadSetting.ToString());
        uploadStateElement.SetAttribute(UploadState.AutoUpload.ToString(), uploadState.m_autoUpload.ToString());
        uploadStateElement.InnerText = uploadState.m_uploadPath;

        root.AppendChild(uploadStateElement);

        // A batch file carries a single placeholder SettingFile name instead of bundle entries;
        // the settings list is not written.
        if (forBatch)
        {
            XmlElement fileSetting = doc.CreateElement(ElementName.SettingFile.ToString());
            XmlElement file = doc.CreateElement(NodeName.Name.ToString());
            file.InnerText = "dummy.xml";
            fileSetting.AppendChild(file);
            root.AppendChild(fileSetting);
        }
        else
        {
            XmlElement element;
            XmlElement item;
            XmlElement node;
            foreach (GarbezaAssetBundleSetting data in settings)
            {
                element = doc.CreateElement(ElementName.AssetBundle.ToString());

                //Bundle name
                item = doc.CreateElement(NodeName.Name.ToString());
                item.InnerText = data.m_assetBundleName;
                element.AppendChild(item);

                //Bundle version
                node = doc.CreateElement(NodeName.Version.ToString());
                node.InnerText = data.m_versionInfo.ToString();
                element.AppendChild(node);

                //Bundle object path
                //弱参照を書き込むので、pathのみ指定する
                int convertIndex = 0;
                Boolean noConvert;
                // Each path takes its flag from m_noTexAutoConvert at the same position, so that
                // list must be at least as long as the path list; for objects only the count is
                // stored.
                foreach (string path in data.m_unityObjectPath)
                {
                    noConvert = data.m_noTexAutoConvert[convertIndex++];
                    item = doc.CreateElement(NodeName.ObjectPath.ToString());
                    item.InnerText = path;
                    item.SetAttribute(NodeName.noConvert.ToString(), noConvert.ToString());
                    element.AppendChild(item);
                }
                element.SetAttribute("object", data.m_unityObject.Count.ToString());
                root.AppendChild(element);
            }
            root.SetAttribute("listsize", settings.Count.ToString());
        }

        //Write
        doc.Save(XmlFile);

        // Reaching this line means doc.Save completed; it overwrites the file, and any I/O
        // exception propagates instead of producing false.
        return true;
    }

    public bool LoadXMLFile(string XmlFile, ref List<GarbezaAssetBundleSetting> settings, ref string exportPath, ref bool[] exportTargetFlag,
        ref bool[] extraFlag, ref GarbezaResourceUploadSetting uploadState) {


        XmlDocument doc = new XmlDocument();
        // With no resolver, external DTDs and entities referenced by the file are not fetched.
        doc.XmlResolver = null;
        //ファイル読み込み
        string rootpath = "/" + this.xmlRoot + "/";
        doc.Load(XmlFile);

        //最上位の直下の子ルートノードリスト
        XmlNodeList nodelist = doc.SelectNodes(this.xmlRoot);
        // Selected relative to the document node, this matches only when the root element is
        // AssetBundleLists; any other root, including the config root, gives null.
        XmlElement root = (XmlElement)nodelist.Item(0);

        if (root == null) {
            //一発でrootとれないので

            //AssetBundleCollectConfig式ならやりなおし
            return this.LoadConfigXMLFile(XmlFile, ref settings, ref exportPath, ref exportTargetFlag, ref extraFlag, ref uploadState);
        }
        this.GetExportPath(doc, rootpath, ref exportPath);
        this.GetTargetFlag(doc, rootpath, ref exportTargetFlag);
        this.GetUploadSetting(doc, rootpath, ref uploadState);
        // Bundles are appended to settings, which is not cleared first, and each records XmlFile
        // as its source.
        this.GetBundleSetting(doc, rootpath, ref settings, XmlFile);

        return true;
    }

    public bool LoadConfigXMLFile(string XmlFile, ref List<GarbezaAssetBundleSetting> settings, ref string exportPath
        , ref bool[] exportTargetFlag, ref bool[] extraFlag, ref GarbezaResourceUploadSetting uploadState) {

        // Uri needs an absolute path or URI here; a relative XmlFile makes this constructor throw
        // UriFormatException.
        Uri baseFile = new Uri(XmlFile);
        XmlDocument doc = new XmlDocument();
        doc.XmlResolver = null;
        //ファイル読み込み
        string rootpath = "/" + this.configXmlRoot + "/";
        doc.Load(XmlFile);

        //パスはメインコンフィグファイルからの相対パスの可能性があるのでフルパスかチェックして、そうでなければフルパスにする
        this.GetExportPath(doc, rootpath, ref exportPath);
        // A relative export path is resolved against the config file's directory: with base
        // C:/proj/cfg/main.xml, "../out" becomes C:\proj\out.
        if (!System.IO.Path.IsPathRooted(exportPath))
        {
            Uri absoluteUri = new Uri(baseFile, exportPath);
            exportPath = absoluteUri.LocalPath;
        }

        this.GetTargetFlag(doc, rootpath, ref exportTargetFlag);
        this.GetExtraFlag(doc, rootpath, ref extraFlag);
        this.GetUploadSetting(doc, rootpath, ref uploadState);

        List<string> otherConfigFile = new List<string>();


        //AssetBundleConfigData式なら、配下から情報を収集
        XmlNodeList fileNodeList = doc.SelectNodes(rootpath + ElementName.SettingFile.ToString());
        // Only the first SettingFile element is read, and only its Name children count as
        // referenced list files.
        if (fileNodeList.Count != 0 && fileNodeList[0].HasChildNodes)
        {
            XmlNodeList fileList = fileNodeList[0].ChildNodes;
            for (int i = 0; i < fileList.Count; i++)
            {
                if (fileList[i].Name.CompareTo(NodeName.Name.ToString()) == 0)
                {
                    otherConfigFile.Add(fileList[i].InnerText);
                }
            }
        }


        foreach (string otherConfig in otherConfigFile)
        {
            //相対パス考慮
            Uri absoluteUri = new Uri(baseFile, otherConfig);
            // A missing referenced file stops loading with false, but bundles already appended
            // from earlier files stay in settings.
            if(!File.Exists(absoluteUri.LocalPath))
            {
                return false;
            }
            XmlDocument otherConfigDoc = new XmlDocument();
            otherConfigDoc.XmlResolver = null;
            //ファイル読み込み
            string otherConfigpath = "/" + this.xmlRoot + "/";
            // Referenced files are parsed with the list layout's root path; a file with another
            // root contributes no bundles.
            otherConfigDoc.Load(absoluteUri.LocalPath);
            // The source recorded for these bundles is the reference as written in the config, not
            // the resolved absolute path.
            this.GetBundleSetting(otherConfigDoc, otherConfigpath, ref settings, otherConfig);
        }


        return true;
    }

    void GetExportPath(XmlDocument readDoc, string rootPath, ref string exportPath) {
        XmlNodeList exportPathList = readDoc.SelectNodes(rootPath + ElementName.ExportPath.ToString());
        if (exportPathList.Count != 0) {
            exportPath = exportPathList[0].InnerText;
        }

    }

    void GetTargetFlag(XmlDocument readDoc, string rootPath, ref bool[] exportTargetFlag) {
        XmlNodeList exportTargetList = readDoc.SelectNodes(rootPath + ElementName.ExportTarget.ToString());
        if (exportTargetList.Count != 0) {
            XmlElement exportElement = (XmlElement)exportTargetList.Item(0);
            for (int i = 0; i < (int)BuildTargetName.End; i++) {
                if (exportTargetFlag.Length <= i) {
                    break;
                }
                string tagName = exportElement.GetAttribute(((BuildTargetName)i).ToString());
                // GetAttribute returns an empty string for a missing attribute, so absent targets
                // keep their incoming value; a present value must be true or false in any letter
                // case, or bool.Parse throws FormatException.
                if (tagName != string.Empty) {
                    exportTargetFlag[i] = bool.Parse(exportElement.GetAttribute(((BuildTargetName)i).ToString()));
                }

            }

        }
    }
    void GetExtraFlag(XmlDocument readDoc, string rootPath, ref bool[] exportTargetFlag) {
        XmlNodeList exportTargetList = readDoc.SelectNodes(rootPath + ElementName.ExtraSetting.ToString());
        if (exportTargetList.Count != 0) {
            XmlElement exportElement = (XmlElement)exportTargetList.Item(0);
            for (int i = 0; i < (int)ExtraSetting.End; i++) {
                if (exportTargetFlag.Length <= i) {
                    break;
                }
                string tagName = exportElement.GetAttribute(((ExtraSetting)i).ToString());
                if (tagName != string.Empty) {
                    // Same rule as GetTargetFlag: missing attributes leave the flag unchanged.
                    exportTargetFlag[i] = bool.Parse(tagName);
                }

            }

        }
    }
    void GetUploadSetting(XmlDocument readDoc, string rootPath, ref GarbezaResourceUploadSetting uploadState) {
        XmlNodeList uploadStateList = readDoc.SelectNodes(rootPath + ElementName.UploadSetting.ToString());
        if (uploadStateList.Count != 0) {
            XmlElement exportElement = (XmlElement)uploadStateList.Item(0);
            // Once an UploadSetting element exists, its AutoUpload attribute must be present,
            // since a missing attribute yields an empty string and bool.Parse throws on it.
            uploadState.m_autoUpload = bool.Parse(exportElement.GetAttribute(UploadState.AutoUpload.ToString()));
            uploadState.m_uploadPath = exportElement.InnerText;
        }




    }

    void GetBundleSetting(XmlDocument readDoc, string rootPath, ref List<GarbezaAssetBundleSetting> settings, string xmlFile) {

        GarbezaAssetBundleSetting data;
        XmlNodeList nodelist = readDoc.SelectNodes(rootPath + ElementName.AssetBundle.ToString());
        for (int i = 0; i < nodelist.Count; i++) {
            data = new GarbezaAssetBundleSetting();
            if (nodelist[i].HasChildNodes) {
                for (int j = 0; j < nodelist[i].ChildNodes.Count; j++) {
                    // Children are matched by element name; unknown children are ignored, and a
                    // repeated Name overwrites the earlier one.
                    if (nodelist[i].ChildNodes[j].Name.CompareTo(NodeName.Name.ToString()) == 0) {
                        data.m_assetBundleName = nodelist[i].ChildNodes[j].InnerText;
                        data.m_originalConfigFile = xmlFile;
                    }
                    else if (nodelist[i].ChildNodes[j].Name.CompareTo(NodeName.ObjectPath.ToString()) == 0) {
                        data.m_unityObjectPath.Add(nodelist[i].ChildNodes[j].InnerText);
                        // A null placeholder keeps m_unityObject the same length as the path list,
                        // because the file stores only paths.
                        data.m_unityObject.Add(null);
                        //Attribute
                        XmlElement element = (XmlElement)nodelist[i].ChildNodes[j];
                        string value = element.GetAttribute(NodeName.noConvert.ToString());
                        // A missing noConvert attribute defaults to false.
                        data.m_noTexAutoConvert.Add((value.Length > 0) ? Boolean.Parse(value) : false);
                    }
                    else if (nodelist[i].ChildNodes[j].Name.CompareTo(NodeName.Version.ToString()) == 0) {
                        // float.Parse uses the current culture, like the ToString used by
                        // SaveXMLFile; a non-numeric Version throws.
                        data.m_versionInfo = float.Parse(nodelist[i].ChildNodes[j].InnerText);
                    }
                }
            }
            // An AssetBundle element with no children still adds a setting with constructor
            // defaults, such as the name NewAssetBundle.
            settings.Add(data);
        }


    }


}

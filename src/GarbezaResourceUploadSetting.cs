/*
 * Serializable upload options: target path plus auto-upload and local-upload flags, empty and
 * false by default.
 */
using UnityEngine;
using System;


[Serializable]
public class GarbezaResourceUploadSetting {
    public string m_uploadPath;
    public bool m_autoUpload;
    public bool m_uploadLocal;

    public GarbezaResourceUploadSetting() {
        m_uploadPath = string.Empty;
        m_autoUpload = false;
        m_uploadLocal = false;
    }
}

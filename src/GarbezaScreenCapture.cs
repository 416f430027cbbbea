/*
 * Saves a screenshot every frame while capture is on, either as a numbered sequence or as a single
 * timestamped shot. Start pins the target frame rate to 30 and OnDestroy restores the earlier
 * value. During capture, Update sets Time.captureFramerate to 30 so game time advances a fixed
 * step per saved frame regardless of real speed. CaptureFileBase must be non-empty before
 * StartCapture, which resets the sequence counter. EndCapture stops both modes.
 */
using System;
using System.IO;
using UnityEngine;

public class GarbezaScreenCapture : MonoBehaviour
{
    // キャプチャしたファイルの保存先
    // これがnull、もしくは空文字が入っていたらキャプチャしない
    private string m_captureFileBase = string.Empty;
    // キャプチャの解像度
    // （デフォルトのまま実行すると、微妙に画がズレる場合がある）
    private int m_superSize;

    // ファイル名に数字を付ける為のもの
    private int m_num;

    private bool	m_execCapture;
    private int		m_prevFrameRate;

    // 1枚だけキャプチャするためのフラグ
    private bool	m_isOneShot;

    public string CaptureFileBase
    {
        set { m_captureFileBase = value;}
    }


    public int SuperSize
    {
        set { m_superSize = value;}
    }
    void Start()
    {
        // CaptureFramerateを利用することで、super slow motionでキャプチャし
        // 実際のゲームプレイ時にはナチュラル状態で動作している事が確認できるように
        // スムーズな動画としてキャプチャすることが可能に。
        m_prevFrameRate = Application.targetFrameRate;
        Application.targetFrameRate = 30;
    }

    void OnDestroy()
    {
        EndCapture();
        Time.captureFramerate = 0;
        Application.targetFrameRate = m_prevFrameRate;
    }

    void Update()
    {
        if (m_execCapture) {
            // 確認用。
            Time.captureFramerate = 30;

            // 一枚だけキャプチャするなら、ファイル名に日付をつける
            string	fileName;
            if (m_isOneShot) {
                System.DateTime dt = DateTime.Now;
                string date = dt.ToString( "yyyyMMddHHmmss" );
                fileName = m_captureFileBase + "_OneShot_" + date + ".png";
            } else {
                // Example: a base of "Shots/run" with m_num 7 gives "Shots/run_0000000007.jpg".
                fileName = m_captureFileBase + string.Format("_{0:D10}.jpg",  m_num);
                m_num++;
            }

            CreateDirectory(fileName);
            // superSize multiplies the saved resolution.
            Application.CaptureScreenshot(fileName, m_superSize);

            // A one-shot ends after its first saved frame.
            if (m_isOneShot) {
                EndCapture();
            }
        } else {
            Time.captureFramerate = 0;
        }
    }

    public bool IsReady()
    {
        return (m_captureFileBase.Length > 0);
    }

    public void StartCapture()
    {
        Console.Log("capture start."+ m_captureFileBase.Length + "(" + m_execCapture + ")", true);

        if (m_captureFileBase.Length <= 0) {
            return;
        }
        if (m_execCapture) {
            return;
        }

        m_execCapture = true;

        // ファイル名の付加数字の初期化
        m_num = 0;
    }

    public void StartCaptureOneShot()
    {
        StartCapture();
        // The flag is set after StartCapture returns, and Update reads it from the next frame on.
        m_isOneShot = true;
    }

    public void EndCapture()
    {
        if (m_execCapture == false) {
            return;
        }

        Console.Log("capture end.", true);
        m_execCapture = false;
        m_isOneShot = false;
    }

    private void CreateDirectory(string name)
    {
        string	file = name.Replace( '\\', '/' );
        var 	array = file.Split( '/' );
        // A name with no slash is a bare file name, so there is no directory to create.
        if (array.Length < 2) {
            return;
        }

        var		useAbsolute = false;
        // A colon is taken to mean a drive-qualified absolute path, so the project prefix is
        // skipped.
        if (name.IndexOf(":") >= 0) {	// 検査文字：を含む
            useAbsolute = true;
        }

        var	dir = useAbsolute ? string.Empty : Application.dataPath;

        // Every occurrence of "Assets" is removed, not only the last folder.
        dir = dir.Replace( "Assets", string.Empty );

        // ディレクトリがなければ作成する
        for (var i = 0; i < array.Length - 1; ++i)
        {
            // Example: a dataPath of "/proj/Assets" and the name "Shots/run_x.jpg" build
            // "/proj/Shots/".
            dir += array[i] + '/';
        }
        if (!Directory.Exists(dir))
        {
            Directory.CreateDirectory(dir);
        }
    }
}

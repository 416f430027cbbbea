/*
 * Downloads images over HTTP into NGUI UITexture components and keeps each result in a
 * process-wide dictionary keyed by URL, so a URL that is already cached is served without a new
 * request. Initialize loads one URL into the UITexture on the same GameObject, while
 * InitializeCacheOnlyList downloads a batch only to fill the cache, using temporary UITexture
 * components and a counter that fires one callback after every URL has succeeded or failed. Each
 * download runs in ImageWWWStart, which first waits on CheckTimeout; that coroutine polls the
 * request each frame until it finishes or the timeout passes. StaticImageLoaderCache.Tex is
 * created lazily by either entry point and is shared by every loader instance.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shared texture cache for all WWWImageLoader instances; Tex stays null until the first Initialize
/// or InitializeCacheOnlyList call creates it.
/// </summary>
public static class StaticImageLoaderCache
{
    public static Dictionary<string, Texture2D> Tex { get; set; }

    /// <summary>
    /// Empties and drops the dictionary so the next load starts with a fresh one; only the
    /// references are removed here, and the Texture2D objects themselves are not destroyed.
    /// </summary>
    public static void ClearTexDict()
    {
        if (Tex != null)
        {
            Tex.Clear();
            Tex = null;
        }
    }
}

public class WWWImageLoader : MonoBehaviour
{
    /// <summary>
    /// Handle of the single-URL download started by Initialize, used by StopDownloadCoroutine;
    /// downloads started by InitializeCacheOnlyList are not stored here.
    /// </summary>
    private Coroutine m_LoaderCoroutine;
    /// <summary>
    /// m_loadCount counts finished URLs (cached, downloaded or failed) and is compared against
    /// m_loadLength in LoadCount.
    /// </summary>
    private int m_loadCount;
    private int m_loadLength;
    /// <summary>
    /// Set by the batch error callback so that the final callback reports false if any single URL
    /// failed.
    /// </summary>
    private bool m_loadFailed;
    private UITexture[] m_textureList; // 開放しないとダメ
    /// <summary>
    /// Batch completion callback; it receives true only when no URL in the batch failed.
    /// </summary>
    private System.Action<bool> m_finishCallback;

    /// <summary>
    /// Seconds a request may run before CheckTimeout disposes it, measured in real time, so it is
    /// unaffected by Time.timeScale.
    /// </summary>
    readonly float timeoutInterval = 9;

    /// <summary>
    /// The image goes into the UITexture on this GameObject; on a cache hit finishCallback runs
    /// synchronously, otherwise it runs from the coroutine after the download, and errorCallback
    /// fires on a missing UITexture, an HTTP error or a timeout.
    /// </summary>
    public void Initialize(string url, System.Action finishCallback = null, System.Action errorCallback = null)
    {
        // キャッシュDictが未生成なら生成
        if (StaticImageLoaderCache.Tex == null)
        {
            StaticImageLoaderCache.Tex = new Dictionary<string, Texture2D>();
        }

        // Single-URL mode reuses the batch array with one slot, so ImageWWWStart can always write
        // to m_textureList[index] with index 0.
        m_loadLength = 1;
        m_textureList = new UITexture[m_loadLength];
        m_textureList[0] = GetComponent<UITexture>();

        if (m_textureList[0] == null)
        {
            Console.LogError("WWWImageLoader this.Component [UITexture] Undefined.", true);

            if (errorCallback != null)
            {
                errorCallback();
            }

            return;
        }

        if (StaticImageLoaderCache.Tex.ContainsKey(url))
        {
            Console.Log("WWWImageLoader Cached: " + url, true);

            m_textureList[0].mainTexture = StaticImageLoaderCache.Tex[url];

            if (finishCallback != null)
            {
                finishCallback();
            }
        }
        else
        {
            Console.Log("WWWImageLoader request: " + url, true);

            // Passing index 0 makes the download land in the UITexture stored above.
            m_LoaderCoroutine = StartCoroutine(ImageWWWStart(url, 0, finishCallback, errorCallback));
        }
    }

    /// <summary>
    /// キャッシュのみのURLリストを元に画像を一斉ダウンロードし、DLが終わったら呼び出しを行う
    /// コールバックがboolを返す理由：ダウンロードに失敗した場合falseで返すが、呼び出し処理は行う
    /// </summary>
    /// <param name="urls">URLリスト</param>
    /// <param name="finishCallback">終了コールバック</param>
    public void InitializeCacheOnlyList(string[] urls, System.Action<bool> finishCallback = null)
    {
        // キャッシュDictが未生成なら生成
        if (StaticImageLoaderCache.Tex == null)
        {
            StaticImageLoaderCache.Tex = new Dictionary<string, Texture2D>();
        }

        // Counters are reset on every call, so a second batch started before the first finishes
        // shares and resets the same counters.
        m_loadCount = 0;
        m_loadLength = 0;
        m_loadFailed = false;

        m_finishCallback = finishCallback;

        // A null or empty list reports false at once and starts no downloads.
        if (urls != null && urls.Length > 0)
        {
            m_loadLength = urls.Length;
            m_textureList = new UITexture[m_loadLength];

            for (int i = 0; i < urls.Length; i++)
            {
                // Cached URLs count as done immediately and leave their array slot null; if every
                // URL is cached, the finish callback fires inside this loop on the last iteration.
                if (StaticImageLoaderCache.Tex.ContainsKey(urls[i]))
                {
                    Console.Log("WWWImageLoader.InitializeCacheOnlyList Cached: " + urls[i], true);

                    LoadCount();
                }
                else
                {
                    Console.Log("WWWImageLoader.InitializeCacheOnlyList request: " + urls[i], true);

                    // Each uncached URL gets its own temporary UITexture as a download target;
                    // LoadCount destroys these once the batch completes.
                    m_textureList[i] = gameObject.AddComponent<UITexture>();
                    // Success and failure both advance the counter, so the batch always completes;
                    // a failure also marks the batch as failed. Example: three URLs with one
                    // cached gives counts 1, 2, 3, and the callback fires on the third.
                    StartCoroutine(ImageWWWStart(urls[i], i, LoadCount, () => { m_loadFailed = true; LoadCount(); }));
                }
            }
        }
        else
        {
            Console.LogError("WWWImageLoader.InitializeCacheOnlyList: List Not Found.", true);

            if (m_finishCallback != null)
            {
                m_finishCallback(false);
            }

            return;
        }
    }

    /// <summary>
    /// Called once per URL; when the count reaches the batch length, the temporary components are
    /// destroyed and the callback fires. The textures survive in the cache because only the
    /// UITexture components are destroyed.
    /// </summary>
    private void LoadCount()
    {
        m_loadCount++;

        if (m_loadCount >= m_loadLength)
        {
            Console.Log("WWWImageLoader.LoadCount Finish: " + m_loadCount, true);

            for (int i = 0; i < m_textureList.Length; i++)
            {
                Destroy(m_textureList[i]);
            }

            if (m_finishCallback != null)
            {
                m_finishCallback(!m_loadFailed);
            }
        }
    }

    /// <summary>
    /// 強制キル
    /// </summary>
    public void StopDownloadCoroutine()
    {
        if (m_LoaderCoroutine != null)
        {
            StopCoroutine(m_LoaderCoroutine);
        }
    }

    /// <summary>
    /// The request is created, then this coroutine yields until CheckTimeout returns; afterwards it
    /// either stops on timeout or error, or copies the image into a new texture for slot index and
    /// caches it.
    /// </summary>
    private IEnumerator ImageWWWStart(string url, int index, System.Action finishCallback, System.Action errorCallback)
    {
        bool isDisposed = false;

        WWW www = new WWW(url);

        //  Timeout監視用のコルーチン開始.
        yield return StartCoroutine(CheckTimeout(www, isDisposed, () => { isDisposed = true; if (errorCallback != null) { errorCallback(); } }));

        // The timeout callback lambda sets this local flag in the enclosing coroutine; that is how
        // a timeout is seen here, and errorCallback has already run in that case.
        if (isDisposed)
        {
            m_LoaderCoroutine = null;

            yield break; // 中断
        }

        if (string.IsNullOrEmpty(www.error) == false)
        {
            Console.LogWarning("WWWImageLoader Error: " + www.error, true);

            if (errorCallback != null)
            {
                errorCallback();
            }

            m_LoaderCoroutine = null;

            yield break; // 中断
        }
        else
        {
            Console.Log("WWWImageLoader Download Finish: " + url, true);

            // The decoded texture is used only for its size; a fresh ARGB32 texture without
            // mipmaps is created, the original is destroyed, and the image bytes are loaded into
            // the new one.
            Texture2D downloaded = www.texture;
            m_textureList[index].mainTexture = new Texture2D(downloaded.width, downloaded.height, TextureFormat.ARGB32, false);
            Destroy(downloaded);
            www.LoadImageIntoTexture(m_textureList[index].mainTexture as Texture2D);

            // Indexer assignment overwrites any entry for the same URL instead of throwing on a
            // duplicate key.
            StaticImageLoaderCache.Tex[url] = m_textureList[index].mainTexture as Texture2D;

            if (finishCallback != null)
            {
                finishCallback();
            }

            m_LoaderCoroutine = null;
        }
    }

    /// <summary>
    /// Polls once per frame until the request finishes or timeoutInterval seconds of real time
    /// pass; on timeout it disposes the request, logs, runs the callback and exits, so the yielding
    /// coroutine resumes either way.
    /// </summary>
    private IEnumerator CheckTimeout(WWW www, bool isDisposed, System.Action timeoutCallback)
    {
        //  処理がタイムアウトしたかどうかを判定するために、現在の時間を取得しておく.
        float endTime = Time.realtimeSinceStartup + timeoutInterval;

        //  Disposeされておらず、WWWコルーチンが完了していない状態をループで監視する.
        while (!isDisposed && !www.isDone)
        {
            //  timeoutInterval秒経っていたら
            if (Time.realtimeSinceStartup > endTime)
            {
                //  WWWコルーチンをDispose.
                Dispose(www, isDisposed);

                // At this point the request has been disposed, so the logged error text comes from
                // a disposed request.
                Console.LogWarning("WWWImageLoader Time Out. : " + www.error, true);

                if (timeoutCallback != null)
                {
                    timeoutCallback();
                }

                break;
            }
            else
            {
                // yieldのタイミングを1フレームずつずらすため、各フレームの最後にコルーチンを戻す.
                yield return null;
            }
        }
    }

    /// <summary>
    /// WWWコルーチンをDispose
    /// </summary>
    /// <param name="www">破棄するWWW</param>
    /// <param name="isDisposed">破棄有無</param>
    private void Dispose(WWW www, bool isDisposed)
    {
        // The null check guards against disposing a request that was never created.
        if (www != null && !isDisposed)
        {
            www.Dispose();
            www = null;
            isDisposed = true;
        }
    }
}

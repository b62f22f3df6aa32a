/*
 * Downloads five remote resources at startup, each from the first mirror in its list that answers
 * a probe GET with a success status. Each private Download method awaits CheckUrlToDownload and
 * then starts a coroutine that fetches the resource with UnityWebRequest. Four coroutines write
 * into Application.persistentDataPath and one keeps the pool CSV text in memory, and each sets its
 * loaded flag on success. Public getters check those flags or files, and when a resource is not
 * ready they log an error, start a new download and return an empty or null result, so callers
 * must ask again later.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Networking;
using Debug = UnityEngine.Debug;

public class ExportDpDownloadManager : MonoBehaviour
{
    /// <summary>
    /// Each list is probed in order by CheckUrlToDownload, so the first entry is used whenever it
    /// responds and the second only when the first fails or times out.
    /// </summary>
    [SerializeField] private List<string> _poolDataUrls = new()
    {
        "https://downloadapps-europe.files.example/data/pooldata.csv",
        "https://downloadapps-asia.files.example/data/pooldata.csv"
    };

    [SerializeField] private List<string> _cerfaPdfUrls = new()
    {
        "https://downloadapps-europe.files.example/data/cerfa.pdf",
        "https://downloadapps-asia.files.example/data/cerfa.pdf"
    };

    [SerializeField] private List<string> _cerfaNumberUrls = new()
    {
        "https://downloadapps-europe.files.example/data/cerfa_number.csv",
        "https://downloadapps-asia.files.example/data/cerfa_number.csv"
    };

    [SerializeField] private List<string> _dpPdfMaskImageUrls = new()
    {
        "https://downloadapps-europe.files.example/data/pdfmask.png",
        "https://downloadapps-asia.files.example/data/pdfmask.png"
    };

    [SerializeField] private List<string> _dpUrlCsvUrls = new()
    {
        "https://downloadapps-europe.files.example/data/cadastreURL.csv",
        "https://downloadapps-asia.files.example/data/cadastreURL.csv"
    };

    /// <summary>
    /// These flags start false and are only ever set to true, by the matching coroutine after a
    /// successful request.
    /// </summary>
    private bool _poolDataLoaded = false;
    private string _poolDownloadedData;

    private bool _cerfaPdfLoaded = false;
    private bool _cerfaNumberLoaded = false;

    private bool _dpPdfMaskImageLoaded = false;
    private bool _dpUrlCsvLoaded = false;

    /// <summary>
    /// The five downloads are not awaited, so they run at the same time and may finish in any
    /// order.
    /// </summary>
    void Start()
    {
        // Download: Data csv file
        DownloadPoolDataCsv();

        // Download: Cerfa pdf
        DownloadCerfaPdf();

        // Download: Cerfa pdf info csv
        DownloadCerfaNumber();

        // Download: Dp Pdf mask png 
        DownloadDpPdfMaskImage();

        // Download: Dp Url csv 
        DownloadDpUrlCsv();
    }

    /// <summary>
    /// Before the CSV arrives this returns an empty string, and every such call starts one more
    /// download of the pool CSV.
    /// </summary>
    public string GetPoolDownloadedData()
    {
        if (_poolDataLoaded)
            return _poolDownloadedData;

        Debug.LogError("Error: Data not loaded yet. trying again");
        DownloadPoolDataCsv();
        return string.Empty;
    }

    /// <summary>
    /// Readiness here depends only on the file existing on disk, not on a flag, so a file saved by
    /// an earlier run is read even before this session's download completes.
    /// </summary>
    public string GetCadastreUrl()
    {
        var csvPath = Path.Combine(Application.persistentDataPath, "cadastreURL.csv");

        if (!File.Exists(csvPath))
        {
            Debug.LogError("cadastreURL.csv not found. Trying to download again.");
            DownloadDpUrlCsv();
            return string.Empty;
        }

        try
        {
            var lines = File.ReadAllLines(csvPath);

            // Blank lines are skipped and the first non-blank line is trimmed, so lines "", "  abc
            // " give "abc". An empty file gives an empty string.
            var firstLine = lines.FirstOrDefault(l => !string.IsNullOrWhiteSpace(l));
            return firstLine?.Trim() ?? string.Empty;
        }
        catch (Exception ex)
        {
            Debug.LogError("Failed to read cadastreURL.csv: " + ex.Message);
            return string.Empty;
        }
    }

    /// <summary>
    /// Both the flag and the file are required, so a png left by an earlier run is not used until
    /// this session's download has succeeded.
    /// </summary>
    public Texture2D GetPdfMaskImage()
    {
        if (_dpPdfMaskImageLoaded == false)
        {
            Debug.LogError("Error: PDF mask image not loaded yet. trying again");
            DownloadDpPdfMaskImage();
            return null;
        }

        var savePath = Path.Combine(Application.persistentDataPath, "pdfmask.png");
        if (!File.Exists(savePath))
        {
            Debug.LogError("Error: PDF mask image file not found. trying again");
            DownloadDpPdfMaskImage();
            return null;
        }

        byte[] fileBytes = File.ReadAllBytes(savePath);
        // The 2x2 size is only a starting value; LoadImage resizes the texture to the decoded
        // image.
        Texture2D loadedMask = new(2, 2, TextureFormat.RGBA32, false);
        loadedMask.LoadImage(fileBytes);

        // Clamp stops samples at the edges from wrapping to the opposite side of the mask.
        loadedMask.wrapMode = TextureWrapMode.Clamp;
        loadedMask.filterMode = FilterMode.Bilinear;
        loadedMask.anisoLevel = 1;

        return loadedMask;
    }

    /// <summary>
    /// Only the flag is checked; the pdf itself is not opened.
    /// </summary>
    public bool CheckCerfaDownloadedData()
    {
        if (_cerfaPdfLoaded)
            return true;

        Debug.LogError("Error: PDF not loaded yet. trying again");
        DownloadCerfaPdf();
        return false;
    }

    /// <summary>
    /// Being async void, callers cannot await this; completion is seen only through the loaded
    /// flag. The continuation after the await runs on Unity's main-thread context, where
    /// StartCoroutine can be called.
    /// </summary>
    private async void DownloadPoolDataCsv()
    {
        var downloadUrl = await CheckUrlToDownload(_poolDataUrls);
        if (!string.IsNullOrEmpty(downloadUrl))
        {
            Debug.Log("Faster Url pool is: " + downloadUrl);
            StartCoroutine(GetCsvRequest(downloadUrl));
        }
        else
        {
            Debug.LogError("Error failed to get faster url for csv file.");
        }
    }

    private async void DownloadCerfaPdf()
    {
        var downloadUrl = await CheckUrlToDownload(_cerfaPdfUrls);
        if (!string.IsNullOrEmpty(downloadUrl))
        {
            Debug.Log("Faster Url cerfa pdf is: " + downloadUrl);
            StartCoroutine(GetCerfaPdfRequest(downloadUrl));
        }
        else
        {
            Debug.LogError("Error failed to get faster url for Cerfa pdf.");
        }
    }

    private async void DownloadCerfaNumber()
    {
        var downloadUrl = await CheckUrlToDownload(_cerfaNumberUrls);
        if (!string.IsNullOrEmpty(downloadUrl))
        {
            Debug.Log("Faster Url cerfa number is: " + downloadUrl);
            StartCoroutine(GetCerfaNumberRequest(downloadUrl));
        }
        else
        {
            Debug.LogError("Error failed to get faster url for Cerfa pdf.");
        }
    }

    private async void DownloadDpPdfMaskImage()
    {
        var downloadUrl = await CheckUrlToDownload(_dpPdfMaskImageUrls);
        if (!string.IsNullOrEmpty(downloadUrl))
        {
            Debug.Log("Faster Url DP mask pdf image is: " + downloadUrl);
            StartCoroutine(GetDpMaskImageRequest(downloadUrl));
        }
        else
        {
            Debug.LogError("Error failed to get faster url for DP mask pdf image.");
        }
    }
    /// <summary>
    /// When no mirror answers, nothing is retried automatically; a later GetCadastreUrl call is
    /// what triggers another attempt.
    /// </summary>
    private async void DownloadDpUrlCsv()
    {
        var downloadUrl = await CheckUrlToDownload(_dpUrlCsvUrls);
        if (!string.IsNullOrEmpty(downloadUrl))
        {
            Debug.Log("Faster Url DP csv file is: " + downloadUrl);
            StartCoroutine(GetDpUrlCsvRequest(downloadUrl));
        }
        else
        {
            Debug.LogError("Error failed to get faster url for DP url csv file.");
        }
    }

    /// <summary>
    /// Probes run one after another with a full GET, each bounded by a 5 second timeout, so two
    /// unresponsive mirrors delay the result by about 10 seconds. A non-success status or any
    /// exception moves on to the next URL, and an empty string means none worked.
    /// </summary>
    public async Task<string> CheckUrlToDownload(List<string> urlList)
    {
        foreach (var url in urlList)
        {
            // A new client is created per URL and disposed at the end of each loop iteration.
            using var client = new HttpClient();
            client.Timeout = TimeSpan.FromSeconds(5);
            try
            {
                var response = await client.GetAsync(url);
                if (response.IsSuccessStatusCode)
                {
                    return url;
                }
            }
            catch (Exception)
            {
                continue;
            }
        }

        return "";
    }

    /// <summary>
    /// Times a full GET to each URL with one shared client and returns the one with the smallest
    /// elapsed milliseconds. For example, 120 ms and 80 ms pick the second URL, and an empty string
    /// means no request succeeded.
    /// </summary>
    private async Task<string> GetFastestUrl(List<string> urlList)
    {
        var client = new HttpClient();
        client.Timeout = TimeSpan.FromSeconds(5);

        var urlTimings = new Dictionary<string, long>();

        // Integer division: with three URLs the step is 33, so the value ends at 99. An empty list
        // throws DivideByZeroException here, before any request.
        var downloadBarValueStep = 100 / urlList.Count;
        var downloadBarValue = 0;

        foreach (var url in urlList)
        {
            try
            {
                var stopwatch = Stopwatch.StartNew();

                var response = await client.GetAsync(url);
                if (response.IsSuccessStatusCode)
                {
                    stopwatch.Stop();
                    var elapsed = stopwatch.ElapsedMilliseconds;

                    // A URL listed twice throws on Add; the general catch below swallows that, so
                    // the first timing is kept.
                    urlTimings.Add(url, elapsed);
                    Debug.Log($"Website Update Server response time: {elapsed}ms");
                }
            }
            catch (TaskCanceledException ex)
            {
                Debug.LogError("Request to Update Server too slow: " + ex.Message);
            }
            catch (Exception)
            {
            }

            downloadBarValue += downloadBarValueStep;
        }

        if (urlTimings.Count == 0)
        {
            return string.Empty;
        }

        // On equal timings the comparison keeps the right-hand entry, so for 80 ms and 80 ms the
        // later URL wins.
        return urlTimings.Aggregate((l, r) => l.Value < r.Value ? l : r).Key;
    }

    private IEnumerator GetCsvRequest(string uri)
    {
        using UnityWebRequest webRequest = UnityWebRequest.Get(uri);
        yield return webRequest.SendWebRequest();

        // Failure is detected by a non-blank error string, unlike the file downloads, which check
        // result.
        if (!string.IsNullOrWhiteSpace(webRequest.error))
        {
            Debug.LogError($"CSV Error {webRequest.responseCode} - {webRequest.error}");
            yield break;
        }

        var csvData = webRequest.downloadHandler.text;
        Debug.Log("CSV data downloaded successfully");

        // The text is stored before the flag is set, so GetPoolDownloadedData never sees the flag
        // without the data.
        _poolDownloadedData = csvData;
        _poolDataLoaded = true;
    }

    private IEnumerator GetCerfaPdfRequest(string uri)
    {
        var savePath = Path.Combine(Application.persistentDataPath, "cerfa.pdf");
        
        using UnityWebRequest webRequest = UnityWebRequest.Get(uri);
        // DownloadHandlerFile writes the response straight to disk instead of buffering it in
        // memory.
        webRequest.downloadHandler = new DownloadHandlerFile(savePath);

        yield return webRequest.SendWebRequest();

        // On failure the flag stays false, so CheckCerfaDownloadedData keeps reporting false and
        // retrying.
        if (webRequest.result != UnityWebRequest.Result.Success)
        {
            Debug.LogError("Download Cerfa pdf failed: " + webRequest.error);
        }
        else
        {
            Debug.Log("PDF saved to: " + savePath);
            _cerfaPdfLoaded = true;
        }
    }

    private IEnumerator GetDpUrlCsvRequest(string uri)
    {
        var savePath = Path.Combine(Application.persistentDataPath, "cadastreURL.csv");
        using UnityWebRequest webRequest = UnityWebRequest.Get(uri);
        // GetCadastreUrl reads this file back; its first non-blank line is the value returned.
        webRequest.downloadHandler = new DownloadHandlerFile(savePath);

        yield return webRequest.SendWebRequest();

        if (webRequest.result != UnityWebRequest.Result.Success)
        {
            Debug.LogError("Download DP csv failed: " + webRequest.error);
        }
        else
        {
            Debug.Log("DP csv saved to: " + savePath);
            _dpUrlCsvLoaded = true;
        }
    }

    private IEnumerator GetDpMaskImageRequest(string uri)
    {
        var savePath = Path.Combine(Application.persistentDataPath, "pdfmask.png");
        using UnityWebRequest webRequest = UnityWebRequest.Get(uri);
        // GetPdfMaskImage loads this file into a texture once the flag below is set.
        webRequest.downloadHandler = new DownloadHandlerFile(savePath);

        yield return webRequest.SendWebRequest();

        if (webRequest.result != UnityWebRequest.Result.Success)
        {
            Debug.LogError("Download DP mask image failed: " + webRequest.error);
        }
        else
        {
            Debug.Log("DP mask image saved to: " + savePath);
            _dpPdfMaskImageLoaded = true;
        }
    }

    private IEnumerator GetCerfaNumberRequest(string uri)
    {
        // Saved like the other files; this download sets its own flag and nothing else.
        var savePath = Path.Combine(Application.persistentDataPath, "cerfa_number.csv");
        using UnityWebRequest webRequest = UnityWebRequest.Get(uri);
        webRequest.downloadHandler = new DownloadHandlerFile(savePath);

        yield return webRequest.SendWebRequest();

        if (webRequest.result != UnityWebRequest.Result.Success)
        {
            Debug.LogError("Download Cerfa number failed: " + webRequest.error);
        }
        else
        {
            Debug.Log("Cerfa number saved to: " + savePath);
            _cerfaNumberLoaded = true;
        }
    }
}

/*
 * xUnit tests that rebuild the scene with Harness.Build, start EngineLoop and check two areas:
 * that ExportDpDownloadManager fetches its five files from the first mirror that answers, retries
 * from its getters when none answered, and stores in memory, writes to persistent storage or
 * leaves unloaded the right files; and that a few UI scripts behave correctly over real frames.
 * Since downloads complete in the background, the tests wait with Harness.Until on a condition,
 * usually text appearing in Harness.Log, before they assert.
 */
using System.Collections.Generic;
using System.IO;
using OneShot.Managers;
using OneShot.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class DownloadAndUiTests
{
    static ExportDpDownloadManager Downloads => GameManager.Instance.ExportDpDownloadManager;

    static void PointMirrors(int mirror, string serverUrl)
    {
        foreach (var name in new[] { "_poolDataUrls", "_cerfaPdfUrls", "_cerfaNumberUrls", "_dpPdfMaskImageUrls", "_dpUrlCsvUrls" })
        {
            var urls = Harness.Field<List<string>>(Object.FindObjectOfType<ExportDpDownloadManager>(), name);
            // The list is a reference to the manager's own field, so changing an element changes
            // the address the manager requests next.
            urls[mirror] = serverUrl + new System.Uri(urls[mirror]).AbsolutePath.TrimStart('/');
        }
    }

    [Fact]
    public void At_start_the_five_files_come_from_the_first_mirror_that_answers()
    {
        Harness.Build();
        // Only mirror 0 is redirected, to an address that does not answer, so every file must come
        // from a later mirror; the log check below expects Harness.ServerUrl to win.
        PointMirrors(0, "http://127.0.0.1:9/");
        EngineLoop.Begin();

        // Split gives one more part than there are matches, so Length 5 means four " saved to: "
        // lines, together with the CSV message.
        Harness.Until(() => Harness.Log.ToString().Split(" saved to: ").Length == 5 && Harness.Log.ToString().Contains("CSV data downloaded"));

        var data = Path.Combine(Harness.Root, "stubs", "downloads", "data");
        Assert.Equal(File.ReadAllText(Path.Combine(data, "pooldata.csv")), Downloads.GetPoolDownloadedData());
        // The pool CSV is only held in memory, whereas cerfa.pdf is written to persistent storage
        // byte for byte.
        Assert.False(File.Exists(Harness.Persistent("pooldata.csv")));
        Assert.Equal(File.ReadAllBytes(Path.Combine(data, "cerfa.pdf")), File.ReadAllBytes(Harness.Persistent("cerfa.pdf")));
        Assert.True(File.Exists(Harness.Persistent("cerfa_number.csv")));
        Assert.Contains("Faster Url pool is: " + Harness.ServerUrl + "data/pooldata.csv", Harness.Log.ToString());
        Assert.True(Downloads.CheckCerfaDownloadedData());
        Assert.Equal("https://cadastre.example/parcelle", Downloads.GetCadastreUrl());
        var mask = Downloads.GetPdfMaskImage();
        Assert.Equal((60, 84), (mask.width, mask.height));
    }

    [Fact]
    public void With_no_mirror_answering_nothing_is_loaded_and_each_getter_downloads_again()
    {
        // Built with the address that does not answer, so no mirror answers; a split Length of 6
        // means five failure messages, one per URL list.
        Harness.Build("http://127.0.0.1:9/");
        EngineLoop.Begin();
        Harness.Until(() => Harness.Log.ToString().Split("Error failed to get faster url").Length == 6);

        // Mirror 1 is pointed at the test server only after the failures, so only the downloads
        // the getters start again can succeed.
        PointMirrors(1, Harness.ServerUrl);
        // Right after the failures, each getter returns its empty value (empty string, null or
        // false) and logs the retry line.
        Assert.Equal("", Downloads.GetPoolDownloadedData());
        Assert.Equal("", Downloads.GetCadastreUrl());
        Assert.Null(Downloads.GetPdfMaskImage());
        Assert.False(Downloads.CheckCerfaDownloadedData());
        Assert.Contains("Error: Data not loaded yet. trying again", Harness.Log.ToString());

        Harness.Until(() => Downloads.GetPoolDownloadedData() != "" && Downloads.CheckCerfaDownloadedData()
            && Downloads.GetCadastreUrl() != "" && Downloads.GetPdfMaskImage() != null);
        // Even after the retries succeed, cerfa_number.csv is never written to persistent storage.
        Assert.False(File.Exists(Harness.Persistent("cerfa_number.csv")));
    }

    [Fact]
    public void The_cadastre_file_arriving_leaves_an_old_mask_file_unloaded()
    {
        Harness.Build("http://127.0.0.1:9/");
        // An older pdfmask.png is placed in persistent storage before start, and only the cadastre
        // list gets a working mirror; once its CSV is saved, the mask must still read as null.
        File.Copy(Path.Combine(Harness.Root, "stubs", "downloads", "data", "pdfmask.png"), Harness.Persistent("pdfmask.png"));
        Harness.Field<List<string>>(Object.FindObjectOfType<ExportDpDownloadManager>(), "_dpUrlCsvUrls")[1] = Harness.ServerUrl + "data/cadastreURL.csv";
        EngineLoop.Begin();
        Harness.Until(() => Harness.Log.ToString().Contains("DP csv saved"));
        Assert.Null(Downloads.GetPdfMaskImage());
    }

    [Fact]
    public void A_library_button_click_calls_back_with_its_index_and_shows_its_texture()
    {
        Harness.Build();
        var button = Object.FindObjectOfType<LibraryImageButton>();
        var texture = new Texture2D(4, 4);
        int pressed = -1;
        // The callback records the index it receives, so the click below must report 3.
        button.SetUp(texture, 3, index => pressed = index);

        Player.Run("click LibraryImageButton");

        Assert.Equal(3, pressed);
        Assert.Same(texture, button.GetComponentsInChildren<RawImage>()[0].texture);
    }

    [Fact]
    public void The_rotating_rect_turns_by_speed_degrees_a_second()
    {
        Harness.Build();
        var rect = Object.FindObjectOfType<UIRotateConstant>().transform.Find("rectTransform");
        EngineLoop.Begin();
        Harness.Frames(90);
        // In the stub, eulerAngles reads only a rotation about z; the angle is compared to three
        // decimals.
        Assert.Equal(15f, rect.rotation.eulerAngles.z, 3);
    }

    [Fact]
    public void SetTextM_appends_the_unit_once_at_start()
    {
        Harness.Build();
        var text = Object.FindObjectOfType<SetTextM>().GetComponent<Text>();
        // The text is set before Begin so the start-time code sees "12"; three frames later it
        // must end in a single " m", not several.
        text.text = "12";
        EngineLoop.Begin();
        Harness.Frames(3);
        Assert.Equal("12 m", text.text);
    }
}

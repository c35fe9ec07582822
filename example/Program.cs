/*
 * Runs the game without a player against a local resource server. It builds the scene, then steps
 * frames and presses the download and go-to-hall buttons as a user would. This goes on until the
 * START_LOAD_MAINLUA listener sets lobby or 3000 frames pass, and the exit code is 0 if the lobby
 * was reached, else 1.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

// Usage: dotnet run --project example -- PORT [PERSISTENT_FOLDER]
// The resource server must be serving stubs/server on 127.0.0.1:PORT (see README).
int port = args.Length > 0 ? int.Parse(args[0]) : 8000;
// Without a second argument, this is a new GUID-named folder under the temp path, so each run
// starts with no saved files.
Application.persistentDataPath = args.Length > 1 ? Path.GetFullPath(args[1]) : Path.Combine(Path.GetTempPath(), "game-" + Guid.NewGuid().ToString("N"));
Directory.CreateDirectory(Application.persistentDataPath);
Application.streamingAssetsPath = Path.GetFullPath("StreamingAssets");
Console.WriteLine("persistent folder: " + Application.persistentDataPath);

MainScene.Build("http://127.0.0.1:" + port + "/");
bool lobby = false;
EventManager.instance.getSyncListenEventManager.AddListener(ListenConstCode.START_LOAD_MAINLUA, new UserInfoChangeDelegate(() => lobby = true));

// Clicks a button of the download window once it has shown for a few frames, as a user would.
var shown = new System.Collections.Generic.Dictionary<string, int>();
bool Click(string name, bool when)
{
    Transform button = CUIManager.instance.m_BottomWindow.transform.Find("downloadwidget/" + name);
    if (button == null || !button.gameObject.activeInHierarchy || !when) return false;
    if (!shown.ContainsKey(name)) shown[name] = Time.frameCount;
    // A button first seen at frame 100 is clicked at frame 130; while when is false, no frame is
    // recorded.
    if (Time.frameCount - shown[name] < 30) return false;
    Console.WriteLine("click " + name);
    button.GetComponent<Button>().onClick.Invoke();
    return true;
}

bool downloadClicked = false, hallClicked = false;
int after = 0;
float progress = 0;
StandIn.RunUntil(() =>
{
    Transform slider = CUIManager.instance.m_BottomWindow.transform.Find("downloadwidget/Slider");
    if (slider != null && slider.gameObject.activeInHierarchy && slider.GetComponent<Slider>().value != progress)
        Console.WriteLine("download progress: " + (progress = slider.GetComponent<Slider>().value));
    downloadClicked = downloadClicked || Click("btnDownLoad", true);
    hallClicked = hallClicked || Click("btnGoHall", ResourcesManager.instance.m_isVesion && !lobby);
    // ++after runs only once lobby is set, so 30 more frames run after the lobby event before the
    // loop stops.
    return lobby && ++after > 30;
}, 3000);
Console.WriteLine(lobby ? "lobby reached: version " + ResourcesManager.instance.m_Version : "lobby not reached");
Console.WriteLine("TokenXml.xml: " + File.ReadAllText(Path.Combine(Application.persistentDataPath, "TokenXml.xml")).Replace("\n", " "));
StandIn.Reset();
return lobby ? 0 : 1;

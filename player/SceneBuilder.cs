// The Unity player's part: builds this app's scene in code, wires the fields as the scene would, and
// starts it. The tests build the same scene through Build.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using MusicPlugin;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the app's whole interface and 3D world in code and returns them as a Scene whose two
/// roots, Canvas and World, are searched by path. Settings reads environment variables once per
/// instance to choose the storage root, language, catalogue file and audio output file. Build first
/// resets and configures Engine and AudioPlugin from those settings, then creates both roots
/// inactive. Under them it makes the managers, six pager screens, row templates, each screen's
/// views, the player, the title and the sub menu. It assigns every component's public fields to the
/// other components and nodes, and only then activates World and Canvas. Small helpers create
/// RectTransform children, lay them out and add labels, buttons and sliders.
/// </summary>
public class Settings
{
    /// <summary>The device storage; persistentDataPath is storage/Android/data/player/files.</summary>
    public string Storage = Environment.GetEnvironmentVariable("MS3D_STORAGE") ?? "storage";
    /// <summary>
    /// The variable is parsed as a SystemLanguage name, so "Korean" gives SystemLanguage.Korean.
    /// When the variable is unset, TryParse gets null and fails, and so does an unknown name; both
    /// fall back to English.
    /// </summary>
    public SystemLanguage Language = Enum.TryParse(Environment.GetEnvironmentVariable("MS3D_LANGUAGE"), out SystemLanguage l) ? l : SystemLanguage.English;
    /// <summary>
    /// When unset, the catalogue is catalogue.json in the program's base directory, not in the
    /// current directory.
    /// </summary>
    public string Catalogue = Environment.GetEnvironmentVariable("MS3D_CATALOGUE") ?? Path.Combine(AppContext.BaseDirectory, "catalogue.json");
    /// <summary>The WAV file that stands in for the sound card; none when null.</summary>
    public string AudioOut = Environment.GetEnvironmentVariable("MS3D_AUDIO_OUT");
}

public class Scene
{
    /// <summary>
    /// Find searches these two roots in this order; Build sets both before returning.
    /// </summary>
    public GameObject Canvas, World;

    /// <summary>
    /// The first path segment may sit at any depth and the rest is relative to it. For
    /// "Screen0/MusicPanel/Inner", Search finds Screen0 under Canvas, then Transform.Find resolves
    /// "MusicPanel/Inner" below it. If Canvas has the first name but not the rest, World is tried
    /// next. Null means neither root matched.
    /// </summary>
    public GameObject Find(string path)
    {
        // A count of 2 keeps everything after the first slash as one relative path. Leading and
        // trailing slashes are trimmed first, so "/Pager/" works like "Pager".
        string[] parts = path.Trim('/').Split(new[] { '/' }, 2);
        foreach (GameObject root in new[] { Canvas, World })
        {
            GameObject hit = Search(root, parts[0]);
            if (hit == null) continue;
            if (parts.Length == 1) return hit;
            Transform t = hit.transform.Find(parts[1]);
            if (t != null) return t.gameObject;
        }
        return null;
    }

    /// <summary>
    /// Searches depth first in child order, and the first match wins. Many nodes share names such
    /// as "Text", "Mark" or "Img", so a bare name only reaches the first one; the others need a
    /// longer path.
    /// </summary>
    static GameObject Search(GameObject go, string name)
    {
        // Unity's bool conversion makes a null or destroyed object return null here.
        if (!go) return null;
        if (go.name == name) return go;
        foreach (Transform child in go.transform)
        {
            GameObject hit = Search(child.gameObject, name);
            if (hit != null) return hit;
        }
        return null;
    }

    /// <summary>
    /// The path must exist, because Find's result is dereferenced directly.
    /// </summary>
    public T Get<T>(string path) where T : Component { return Find(path).GetComponent<T>(); }
}

public static class SceneBuilder
{
    /// <summary>
    /// The reference portrait screen in pixels. It is passed to Engine.SetScreen and also sizes the
    /// pager: each screen is W wide and the container is 6 * W = 6480 wide.
    /// </summary>
    const int W = 1080, H = 1920;

    public static Scene Build(Settings settings)
    {
        // Resolved once against the current directory, so the persistent data path and
        // AudioPlugin.StorageRoot share one absolute root. With "storage" under /x, data becomes
        // /x/storage/Android/data/player/files.
        string storage = Path.GetFullPath(settings.Storage);
        string data = Path.Combine(storage, "Android", "data", "player", "files");
        // Creates every missing parent and does nothing when the folder already exists.
        Directory.CreateDirectory(data);
        // Reset runs before the engine settings are applied and before any GameObject is created
        // for the new scene.
        Engine.Reset();
        Engine.SetScreen(W, H);
        Engine.SetPersistentDataPath(data);
        Engine.SetLanguage(settings.Language);
        Engine.AudioOutputPath = settings.AudioOut;
        AudioPlugin.StorageRoot = storage;
        AudioPlugin.CataloguePath = settings.Catalogue;
        // The sleep timer's end is routed to the engine's StopSound.
        AudioPlugin.SleepTimeOver = Engine.StopSound;

        var scene = new Scene();
        GameObject canvas = scene.Canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas));
        GameObject world = scene.World = new GameObject("World");
        // Both roots stay inactive while everything is created and wired; they are activated only
        // at the end of Build.
        canvas.SetActive(false);
        world.SetActive(false);
        Transform c = canvas.transform;

        // ---------- managers
        var plugin = Node(c, "Plugin").AddComponent<MusicMgr_Android>();
        var fileFind = Node(c, "FileFind").AddComponent<FileFindAllMusic>();
        var admob = Node(c, "Admob").AddComponent<AdMobMoney>();
        GameObject utils = Node(c, "Utils");
        utils.AddComponent<FindString>();
        utils.AddComponent<AccountClassSub>();
        utils.AddComponent<OnDealR>();

        // ---------- pager: six screens
        GameObject pager = Node(c, "Pager");
        // Anchored to the left edge and stretched to full height. It is W wide and moved right by
        // W / 2, so with a centred pivot it spans x 0 to W.
        Place(pager, new Vector2(0, 0), new Vector2(0, 1), new Vector2(W, 0), new Vector2(W / 2f, 0));
        var pagerScroll = pager.AddComponent<ScrollRectI>();
        pagerScroll.vertical = false;
        GameObject container = Node(pager.transform, "Container");
        // The left-middle pivot at position 0 puts the container's left edge on the pager's left
        // edge. Scrolling the pager moves this container.
        Place(container, new Vector2(0, 0), new Vector2(0, 1), new Vector2(W * 6, 0), Vector2.zero).pivot = new Vector2(0, 0.5f);
        pagerScroll.content = Rt(container);
        var screens = new RectTransform[6];
        for (int i = 0; i < 6; i++)
        {
            // Screen i is centred at i * W + W / 2 from the container's left edge, so it covers i
            // * W to (i + 1) * W. Screen 2, for example, is centred at 2 * 1080 + 540 = 2700.
            screens[i] = Place(Node(container.transform, "Screen" + i), new Vector2(0, 0), new Vector2(0, 1), new Vector2(W, 0), new Vector2(i * W + W / 2f, 0));
        }
        // The camera is a child of this pivot under World. The snap and the title both get
        // references to it.
        GameObject cameraPivot = new GameObject("CameraPivot");
        cameraPivot.transform.SetParent(world.transform);
        new GameObject("Camera", typeof(Camera)).transform.SetParent(cameraPivot.transform);
        var snap = pager.AddComponent<HorizontalScrollSnap>();
        snap.Screens = 6;
        // Index 1 is the play list screen; screens count from 0.
        snap.StartingScreen = 1;
        snap.ScreensContainer = container.transform;
        snap.conTainer = Rt(container);
        snap.canVasRect = Rt(canvas);
        snap.mCameraPivot = cameraPivot.transform;
        snap.mScreen0 = screens[0]; snap.mScreen1 = screens[1]; snap.mScreen2 = screens[2];
        snap.mScreen3 = screens[3]; snap.mScreen4 = screens[4]; snap.mScreen5 = screens[5];

        // ---------- row prefabs
        GameObject prefabs = Node(c, "Prefabs");
        // The rows under this inactive node serve as itemPrefab templates for the list views
        // below.
        prefabs.SetActive(false);
        // These child names must match what MusicFileListButton looks up with FindChild: Mask,
        // ImgIconDir, ImgIconAF, Favorite, ListAdd and Select. ImgIcon sits under Mask, so the
        // mask clips it.
        GameObject musicRow = Node(prefabs.transform, "MusicRow", typeof(MusicFileListButton));
        Place(musicRow, new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f), new Vector2(1000, 100), Vector2.zero);
        GameObject mask = Node(musicRow.transform, "Mask", typeof(Mask), typeof(Image));
        Node(mask.transform, "ImgIcon", typeof(RawImage));
        Node(musicRow.transform, "ImgIconDir", typeof(RawImage));
        Node(musicRow.transform, "ImgIconAF", typeof(RawImage));
        Label(musicRow.transform, "Favorite", "★");
        Label(musicRow.transform, "MainTxt");
        Label(musicRow.transform, "SubTxt");
        // These two labels exist on every row but start inactive.
        Label(musicRow.transform, "Directory").gameObject.SetActive(false);
        Label(musicRow.transform, "DirImage").gameObject.SetActive(false);
        Label(Node(musicRow.transform, "ListAdd").transform, "ListAddText");
        Label(musicRow.transform, "Select");
        GameObject clipRow = Node(prefabs.transform, "ClipRow", typeof(bl_ClipInfo));
        Place(clipRow, new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f), new Vector2(1000, 100), Vector2.zero);
        // A play list row has four labels, created in this order.
        foreach (string n in new[] { "Num", "Name", "Time", "Mark" }) Label(clipRow.transform, n);

        // ---------- screen 0: music files, with the bars that follow a drag
        Transform s0 = screens[0];
        GameObject musicPanel = Node(s0, "MusicPanel");
        Place(musicPanel, Vector2.zero, Vector2.one, Vector2.zero, Vector2.zero);
        var panelScroll = musicPanel.AddComponent<ScrollRectExI>();
        panelScroll.horizontal = false;
        // The content is anchored to the top, stretched to the panel's width and 3000 high, and
        // the panel scrolls only vertically.
        panelScroll.content = Place(Node(musicPanel.transform, "Inner"), new Vector2(0, 1), new Vector2(1, 1), new Vector2(0, 3000), Vector2.zero);
        var bars = musicPanel.AddComponent<MoveTopBottomMenu>();
        bars.m_ScrollRectEx = panelScroll;
        bars.MainPanel = Rt(musicPanel);
        // The top bar is 92 high at the top edge and the bottom bar is 150 high at the bottom
        // edge; both stretch across the screen.
        bars.TopContent = Place(Node(s0, "TopBar"), new Vector2(0, 1), new Vector2(1, 1), new Vector2(0, 92), Vector2.zero);
        bars.BottomContent = Place(Node(s0, "BottomBar"), Vector2.zero, new Vector2(1, 0), new Vector2(0, 150), Vector2.zero);
        // A 20-wide strip stretched along the right edge.
        bars.m_ScrollBarRect = Place(Node(s0, "ScrollBar"), new Vector2(1, 0), Vector2.one, new Vector2(20, 0), Vector2.zero);
        // The file list and the radio list on screen 2 are the same VerticalScrollView type with
        // the same row template. The row tells them apart by comparing its list with
        // FileFindAllMusic's stored list objects.
        GameObject fileList = ListView<VerticalScrollView>(s0, "FileList");
        var fileView = fileList.GetComponent<VerticalScrollView>();
        fileView.itemPrefab = musicRow;
        fileView.contentRect = Rt(fileList.transform.Find("Content").gameObject);
        fileView.m_FileFind = fileFind;
        fileView.m_plugInAudio = plugin;
        // Receives the outer horizontal pager's scroll rect.
        Node(s0, "Fix").AddComponent<FixScrollRect>().MainScroll = pagerScroll;

        var bottom = Node(s0, "MusicButtons").AddComponent<BottomButton>();
        bottom.m_PlugInAudio = plugin;
        bottom.m_FileFind = fileFind;
        bottom.m_VerticalSView = fileView;
        // Range(1, 4) yields 1 to 4, giving nodes Button1 to Button4 at array indexes 0 to 3.
        GameObject[] bottomButtons = Enumerable.Range(1, 4).Select(i => Button(bottom.transform, "Button" + i)).ToArray();
        bottom.button1 = bottomButtons[0]; bottom.button2 = bottomButtons[1]; bottom.button3 = bottomButtons[2]; bottom.button4 = bottomButtons[3];
        // Only the third and fourth buttons get an "Img" image child.
        bottom.img_button3 = Node(bottom.button3.transform, "Img", typeof(Image)).GetComponent<Image>();
        bottom.img_button4 = Node(bottom.button4.transform, "Img", typeof(Image)).GetComponent<Image>();
        // The search prompt hangs from the canvas root, not from screen 0, and starts hidden.
        bottom.SearchYN = Node(c, "SearchYN");
        bottom.SearchText = Label(bottom.SearchYN.transform, "Text");
        bottom.SearchYN.SetActive(false);
        bottom.messageObj = Node(c, "NoMusicMessage");
        bottom.text_message = Label(bottom.messageObj.transform, "Text");
        bottom.messageObj.SetActive(false);

        // ---------- screen 1: play list
        Transform s1 = screens[1];
        GameObject playList = ListView<VerticalScrollViewPlayList>(s1, "PlayList");
        var playView = playList.GetComponent<VerticalScrollViewPlayList>();
        playView.itemPrefab = clipRow;
        playView.contentRect = Rt(playList.transform.Find("Content").gameObject);
        // This field of screen 0's buttons points at screen 1's list, so it can only be set once
        // playView exists.
        bottom.m_VerticalSViewPlayList = playView;
        var bottomAudio = Node(s1, "PlayListButtons").AddComponent<BottomButtonAudio>();
        bottomAudio.m_FileFind = fileFind;
        bottomAudio.m_VerticalSView = fileView;
        bottomAudio.m_VerticalSViewPlayList = playView;
        GameObject[] bottomAudioButtons = Enumerable.Range(1, 4).Select(i => Button(bottomAudio.transform, "Button" + i)).ToArray();
        bottomAudio.button1 = bottomAudioButtons[0]; bottomAudio.button2 = bottomAudioButtons[1]; bottomAudio.button3 = bottomAudioButtons[2]; bottomAudio.button4 = bottomAudioButtons[3];
        // The new-list input is shared: it is stored here and again as fileFind.playListInputObj
        // further down.
        GameObject newList = Node(c, "NewList");
        bottomAudio.inputNewList = newList;
        bottomAudio.Subject = Label(newList.transform, "Subject");
        Label(newList.transform, "Text");
        newList.SetActive(false);

        // ---------- screen 2: streams (the sound service's charts and radio)
        GameObject radioList = ListView<VerticalScrollView>(screens[2], "RadioList");
        var radioView = radioList.GetComponent<VerticalScrollView>();
        radioView.itemPrefab = musicRow;
        radioView.contentRect = Rt(radioList.transform.Find("Content").gameObject);
        radioView.m_FileFind = fileFind;
        radioView.m_plugInAudio = plugin;

        // ---------- the player: AudioSource, effect, and its sliders on screens 3 (3D) and 4 (EQ)
        GameObject audio = Node(c, "AudioPlayer");
        // The effect and the player share the AudioPlayer node. fileFind.m_AudioPlayerObj points
        // at this node, and each row gets bl_AudioPlayer from it.
        var effect = audio.AddComponent<bl_AudioEffect>();
        var player = audio.AddComponent<bl_AudioPlayer>();
        effect.m_plugInAudio = plugin;
        effect.messageObj = Node(c, "EffectMessage");
        effect.text_message = Label(effect.messageObj.transform, "Text");
        effect.messageObj.SetActive(false);
        Transform s3 = screens[3];
        effect.kernelEP_Button_Obj = ModeButton(s3, "KernelEP");
        effect.OpenEP_Button_Obj = ModeButton(s3, "OpenEP");
        effect.Headphone_Button_Obj = ModeButton(s3, "Headphone");
        // Speaker is a plain Image node, unlike the three mode buttons above it.
        effect.Speaker_Button_Obj = Node(s3, "Speaker", typeof(Image));
        effect.M3DSL_Buttons_Obj = Node(s3, "SlotButtons");
        // Each of the eleven names wires a slider to its handlers and stores it via reflection.
        // "Bass", for example, uses onChangeBass_gain, onInputChangeBass_gain and the field
        // Slider_Bass. Every name needs a public Slider_ field on bl_AudioEffect, or SetValue
        // throws and Build fails.
        foreach (string n in new[] { "Bass", "Comp", "RefOrg", "RefAdd", "RefMix", "RefFlt", "Spatial", "SoftM", "SoftR", "Dream", "Amp" })
        {
            GameObject slider = EffectSlider(s3, n, effect, "onChange" + n + "_gain", "onInputChange" + n + "_gain");
            typeof(bl_AudioEffect).GetField("Slider_" + n).SetValue(effect, slider);
        }
        Transform s4 = screens[4];
        effect.EQ_Text = Label(s4, "EQName");
        effect.EQ_Buttons_Obj = Node(s4, "EQButtons");
        // Twelve EQ sliders in band order 0 to 11, named with two digits. Band 3 gives "EQ03",
        // onChangeEQ03_Again and onInputChangeEQ03_Again.
        effect.Slider_EQAg = Enumerable.Range(0, 12)
            .Select(i => EffectSlider(s4, "EQ" + i.ToString("D2"), effect, "onChangeEQ" + i.ToString("D2") + "_Again", "onInputChangeEQ" + i.ToString("D2") + "_Again"))
            .ToArray();
        var eqButton = Node(s4, "EQButton").AddComponent<EQButton>();
        // The EQ button and the effect share the same EQButtons node.
        eqButton.m_EQButton = effect.EQ_Buttons_Obj;

        // ---------- screen 5: sleep timer and the ad stop time
        Transform s5 = screens[5];
        fileFind.SleepTime_Text = Label(s5, "SleepTime", "Sleep Time");
        fileFind.SleepTimeBox_Text = Label(s5, "SleepTimeBox", "remained time : ");
        fileFind.SleepTime_Sel_Obj = Node(s5, "SleepTimeSelect");
        // Set before the scene is activated.
        admob.isActive = true;
        admob.m_plugInAudio = plugin;
        admob.Ad_background = Node(s5, "AdBackground", typeof(Image)).GetComponent<Image>();
        admob.Ad_slider = Node(s5, "AdSlider", typeof(Slider)).GetComponent<Slider>();
        // The fill image is a child of the slider.
        admob.Ad_fillarea = Node(admob.Ad_slider.transform, "Fill", typeof(Image)).GetComponent<Image>();
        admob.text_value = Label(s5, "AdLevel");
        admob.text_stopAd = Label(s5, "AdStopTime");
        admob.messageObj = Node(c, "AdMessage");
        admob.text_message = Label(admob.messageObj.transform, "Text");
        admob.messageObj.SetActive(false);

        // ---------- the play view and its title
        GameObject playViewObj = Node(c, "PlayView");
        // Zero-size anchors of 0 to 1 stretch the play view over the whole canvas.
        Place(playViewObj, Vector2.zero, Vector2.one, Vector2.zero, Vector2.zero);
        Transform pv = playViewObj.transform;
        GameObject titleObj = Node(c, "Title");
        var title = titleObj.AddComponent<bl_ScrollTitle>();
        Label(titleObj.transform, "Text");
        Label(titleObj.transform, "Top_ID");
        title.ScrollSpeed = 10;
        // A is one screen width (1080) to the left, C is 400 below the origin and E is 600 below
        // it; B, D and F are at the origin.
        title.APosition = new Vector2(-W, 0);
        title.BPosition = Vector2.zero;
        title.CPosition = new Vector2(0, -400);
        title.DPosition = Vector2.zero;
        title.EPosition = new Vector2(0, -600);
        title.FPosition = Vector2.zero;
        title.m_Admob = admob;
        title.m_MainHorizontalScroll = snap;
        // World is still inactive here, so the includeInactive argument of true is what lets the
        // camera be found.
        title.MainCamera = cameraPivot.transform.GetComponentInChildren<Camera>(true);
        // Both icons cover the canvas from a quarter of its height up to the top. They start fully
        // transparent.
        title.m_ImgIcon = Place(Node(pv, "ImgIcon", typeof(RawImage)), new Vector2(0, 0.25f), Vector2.one, Vector2.zero, Vector2.zero).GetComponent<RawImage>();
        title.m_ImgIconAF = Place(Node(pv, "ImgIconAF", typeof(RawImage)), new Vector2(0, 0.25f), Vector2.one, Vector2.zero, Vector2.zero).GetComponent<RawImage>();
        title.m_ImgIcon.color = title.m_ImgIconAF.color = new Color(1, 1, 1, 0);
        // Same area as the icons, moved 50 down.
        title.m_LyricRect = Place(Node(pv, "LyricBox"), new Vector2(0, 0.25f), Vector2.one, Vector2.zero, new Vector2(0, -50));
        title.m_Lyric = Label(title.m_LyricRect, "Lyric");
        title.m_Lyric.gameObject.AddComponent<Outline>();
        title.m_Lyric.gameObject.SetActive(false);
        title.m_Canvas = Node(pv, "LyricCanvas", typeof(CanvasGroup)).GetComponent<CanvasGroup>();
        title.DefenceBox = Node(pv, "DefenceBox", typeof(CanvasGroup));
        title.PlayControlBox = Node(pv, "PlayControlBox");
        // A 300-high strip along the bottom edge. The bottom-centre pivot makes height changes
        // grow upward from that edge.
        Place(title.PlayControlBox, Vector2.zero, new Vector2(1, 0), new Vector2(0, 300), Vector2.zero).pivot = new Vector2(0.5f, 0);
        title.MainControlBox = Node(pv, "MainControlBox");
        title.ControlSetBox = Node(pv, "ControlSetBox");
        title.TimeInfoBox = Node(pv, "TimeInfoBox");
        title.ShowPlayButton = Node(pv, "ShowPlayButton");
        title.SubMenuButton = Node(pv, "SubMenuButton");
        title.ShuffleButton = Node(pv, "ShuffleButton");
        title.VisualMode_Obj = Node(pv, "VisualMode");
        title.m_3Dparam = Rt(Node(pv, "Param3D"));
        title.m_3Dparam2 = Rt(Node(pv, "Param3D2"));
        title.m_EQ1 = Rt(Node(pv, "EQ1"));
        title.m_EQ2 = Rt(Node(pv, "EQ2"));
        title.Lock3D_Obj = Node(pv, "Lock3D");
        title.Lock3D_rect = Rt(Node(pv, "Lock3DButton"));
        title.Lock3D_lock = Node(title.Lock3D_rect, "Lock");
        title.Lock3D_unlock = Node(title.Lock3D_rect, "Unlock");
        title.LockEQ_Obj = Node(pv, "LockEQ");
        title.LockEQ_rect = Rt(Node(pv, "LockEQButton"));
        title.LockEQ_lock = Node(title.LockEQ_rect, "Lock");
        title.LockEQ_unlock = Node(title.LockEQ_rect, "Unlock");
        title.LockPlay_lock = Node(pv, "LockPlay");
        title.LockPlay_unlock = Node(pv, "UnlockPlay");
        var playSubMenu = Node(pv, "PlaySubMenu").AddComponent<bl_PlaySubMenu>();
        // The sub menu's button array is Visual then Lyric.
        playSubMenu.m_Buttons = new[] { Button(playSubMenu.transform, "Visual"), Button(playSubMenu.transform, "Lyric") };
        title.m_PlaySubMenu = playSubMenu;
        var album = Node(pv, "Album").AddComponent<AlbumRotate>();
        album.mAlbum = Node(album.transform, "Image", typeof(RawImage)).GetComponent<RawImage>();
        album.mAlbum.color = new Color(1, 1, 1, 0.5f);

        // ---------- the sub menu of a row
        GameObject subObj = Node(c, "SubMenu");
        var sub = subObj.AddComponent<bl_SubMenu>();
        sub.m_blScroll = title;
        sub.m_plugInAudio = plugin;
        sub.m_FileFind = fileFind;
        sub.m_VerticalSViewPlayList = playView;
        sub.mainRect = Rt(canvas);
        sub.subMenu_Control = Node(subObj.transform, "Control");
        sub.wifi_YN = Node(c, "WifiYN");
        sub.wifi_YN_text = Label(sub.wifi_YN.transform, "Text");
        sub.wifi_YN.SetActive(false);
        sub.pivot_favorite = Rt(Node(sub.subMenu_Control.transform, "PivotFavorite"));
        sub.pivot_play = Rt(Node(sub.subMenu_Control.transform, "PivotPlay"));
        sub.pivot_playlist = Rt(Node(sub.subMenu_Control.transform, "PivotPlayList"));
        sub.m_button_favorite = Node(sub.pivot_favorite, "Favorite");
        sub.m_button_play = Node(sub.pivot_play, "Play");
        sub.m_button_playlist = Node(sub.pivot_playlist, "PlayList");
        sub.text1_favorite = Label(sub.m_button_favorite.transform, "Mark");
        sub.text1_play = Label(sub.m_button_play.transform, "Mark", "▶");
        sub.text1_playlist = Label(sub.m_button_playlist.transform, "Mark");
        sub.text2_favorite = Label(sub.m_button_favorite.transform, "Label", "Favorite");
        sub.text2_play = Label(sub.m_button_play.transform, "Label", "Play");
        sub.text2_playlist = Label(sub.m_button_playlist.transform, "Label", "Play list");
        // Favorite sits up and left, play straight up and play list up and right. The angles
        // mirror each other at plus and minus 30.
        sub.Pos_favorite = new Vector2(-150, 100);
        sub.Pos_play = new Vector2(0, 150);
        sub.Pos_playlist = new Vector2(150, 100);
        sub.angle_favorite = 30;
        sub.angle_playlist = -30;
        subObj.SetActive(false);

        // ---------- messages, inputs and the file box of FileFindAllMusic
        fileFind.m_plugInAudio = plugin;
        fileFind.m_blTitle = title;
        fileFind.m_bottomButton = bottom;
        fileFind.m_AudioPlayerObj = audio;
        // These are the list GameObjects, not their components; a row compares its own list's
        // GameObject with them to decide what a click does.
        fileFind.fileListScroll = fileList;
        fileFind.playListScroll = playList;
        fileFind.radioListScroll = radioList;
        fileFind.playListInputObj = newList;
        fileFind.playlistTxt = Label(s1, "PlayListName");
        fileFind.titleObject = Node(c, "FileTitle", typeof(Text));
        fileFind.messageObject = Node(c, "Message");
        Label(fileFind.messageObject.transform, "Text");
        fileFind.messageObject.SetActive(false);
        fileFind.messageThema = Node(c, "ThemaMessage");
        fileFind.text_messageThema = Label(fileFind.messageThema.transform, "Text");
        fileFind.messageThema.SetActive(false);
        // Each search field runs the given FileFindAllMusic method when its edit ends.
        fileFind.m_MusicFileInput = FindInput(c, "MusicFind", fileFind.MusicFileFindInputEnd);
        fileFind.m_MusicPlaylistInput = FindInput(c, "PlayListFind", fileFind.MusicPlaylistFindInputEnd);
        fileFind.m_ReturnFromFind = Node(c, "ReturnFromFind");
        GameObject fileBox = Node(fileFind.transform, "FileBox");
        fileFind.fileListPanel = Node(fileBox.transform, "FilePanel");
        fileFind.fileInput = Node(fileBox.transform, "FileInput", typeof(InputField)).GetComponent<InputField>();
        // The typed text is dropped here and EndEdit runs. Program's set command on an
        // InputField's text raises this onEndEdit.
        fileFind.fileInput.onEndEdit.AddListener(s => fileFind.EndEdit());
        fileFind.placeholder = Label(fileBox.transform, "Placeholder");
        fileFind.openSaveButton = Button(fileBox.transform, "OpenSave").GetComponent<Button>();

        player.m_FileFind = fileFind;
        player.m_Admob = admob;
        player.m_blTitle = title;

        // ---------- the 3D world: the camera's pivot, an orbiting object, renderers
        var orbit = new GameObject("Orbit").AddComponent<Orbit>();
        orbit.transform.SetParent(world.transform);
        orbit.transform.position = new Vector3(10, 0, 0);
        var standard = new Shader("Standard");
        var stage = new GameObject("Stage").AddComponent<Renderer>();
        stage.transform.SetParent(world.transform);
        stage.sharedMaterials = new[] { new Material(standard) };
        var refresh = new GameObject("RefreshShaders").AddComponent<RefreshShaders>();
        refresh.transform.SetParent(world.transform);
        // RefreshShaders gets the World root itself.
        refresh.go = world;

        // World is activated before Canvas; both come after all wiring.
        world.SetActive(true);
        canvas.SetActive(true);
        return scene;
    }

    static GameObject Node(Transform parent, string name, params Type[] components)
    {
        // RectTransform is always the first component, followed by any extra types given.
        var go = new GameObject(name, new[] { typeof(RectTransform) }.Concat(components).ToArray());
        // A false worldPositionStays keeps the new object's local position, rotation and scale as
        // they are.
        go.transform.SetParent(parent, false);
        return go;
    }

    /// <summary>
    /// Every object made through Node, and the canvas, carries a RectTransform, so the cast holds
    /// for them.
    /// </summary>
    static RectTransform Rt(GameObject go) { return (RectTransform)go.transform; }

    /// <summary>
    /// sizeDelta adds to the span between the anchors. With anchors x 0 to 0 and sizeDelta x W the
    /// width is W; with anchors y 0 to 1 and sizeDelta y 0 the height is the full parent.
    /// </summary>
    static RectTransform Place(GameObject go, Vector2 anchorMin, Vector2 anchorMax, Vector2 sizeDelta, Vector2 position)
    {
        RectTransform rt = Rt(go);
        rt.anchorMin = anchorMin;
        rt.anchorMax = anchorMax;
        rt.sizeDelta = sizeDelta;
        rt.anchoredPosition = position;
        return rt;
    }

    /// <summary>
    /// Text defaults to empty, and Program's Show skips empty texts until something fills them.
    /// </summary>
    static Text Label(Transform parent, string name, string text = "")
    {
        Text t = Node(parent, name, typeof(Text)).GetComponent<Text>();
        t.text = text;
        return t;
    }

    /// <summary>
    /// The caption is a "Text" child, so a path such as "Button1/Text" reaches it.
    /// </summary>
    static GameObject Button(Transform parent, string name)
    {
        GameObject b = Node(parent, name, typeof(Button));
        Label(b.transform, "Text");
        return b;
    }

    /// <summary>
    /// Has no Button component: a plain node with a "Mode" image child.
    /// </summary>
    static GameObject ModeButton(Transform parent, string name)
    {
        GameObject b = Node(parent, name);
        Node(b.transform, "Mode", typeof(Image));
        return b;
    }

    /// <summary>A search field whose end of edit runs the search.</summary>
    static GameObject FindInput(Transform parent, string name, Action search)
    {
        GameObject input = Node(parent, name, typeof(InputField));
        // An x scale of 0 collapses the field horizontally from the start.
        input.transform.localScale = new Vector3(0, 1, 1);
        input.GetComponent<InputField>().onEndEdit.AddListener(s => search());
        return input;
    }

    /// <summary>A vertical list view of 1000 x 1200 whose Content takes the height that the list gives it.</summary>
    static GameObject ListView<T>(Transform parent, string name) where T : Component
    {
        GameObject list = Node(parent, name);
        Place(list, new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f), new Vector2(1000, 1200), Vector2.zero);
        GameObject content = Node(list.transform, "Content");
        Place(content, new Vector2(0, 1), new Vector2(1, 1), new Vector2(0, 502), Vector2.zero);
        list.AddComponent<T>();
        // T must itself be or bring a ScrollRectI on the list, because its content and direction
        // are set through that component.
        ScrollRectI scroll = list.GetComponent<ScrollRectI>();
        scroll.content = Rt(content);
        scroll.horizontal = false;
        return list;
    }

    /// <summary>A slider with its "value" text, wired to the effect's handlers by name, and an "Input" field where the effect has a typed-input handler.</summary>
    static GameObject EffectSlider(Transform parent, string name, bl_AudioEffect effect, string onChange, string onInput)
    {
        GameObject go = Node(parent, name, typeof(Slider));
        Label(go.transform, "value");
        // Looked up once; the listener captures the MethodInfo and the effect and passes the
        // slider's float value.
        MethodInfo change = typeof(bl_AudioEffect).GetMethod(onChange);
        go.GetComponent<Slider>().onValueChanged.AddListener(v => change.Invoke(effect, new object[] { v }));
        MethodInfo typed = typeof(bl_AudioEffect).GetMethod(onInput);
        // The Input field exists only when the effect has the typed-input handler, which is called
        // with no arguments.
        if (typed != null) Node(go.transform, "Input", typeof(InputField)).GetComponent<InputField>().onEndEdit.AddListener(s => typed.Invoke(effect, null));
        return go;
    }
}

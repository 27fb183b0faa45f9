/*
 * Builds the app's music lists, keeps them in text files under Application.persistentDataPath, and
 * fills the file, playlist and radio scroll views from them. Audio files are found in one of two
 * ways: a folder walk that Update advances one directory per frame, or a plug-in search that a
 * coroutine polls. Each list file starts with a header line and a version line, followed by
 * fixed-size records. The all-music list uses six lines per file, a playlist uses two, and the
 * radio list uses five. The stream and writer fields are shared by many methods, so one file must
 * be closed before another method reopens the same field. The two sub-category mode fields decide
 * which view (all, album, artist, genre, folder, recent, favorites) the buttons and the end of a
 * search rebuild.
 */
#define ENABLE_LOG

using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Text;
using System.IO;
using System.Text.RegularExpressions;
using System;
using UnityEngine.Advertisements;

/// <summary>
/// Each list item built here gets this component's GameObject in FileFindObj and the shared UI
/// objects, so that items can call back into the methods below.
/// </summary>
public class FileFindAllMusic : MonoBehaviour
{
    //==============참조변수=====================
    public GameObject m_ReturnFromFind = null;
    /// <summary>
    /// Its InputField text is the search string that MusicFileFindInputEnd passes to the file view.
    /// Enable_FileFindInput and Disable_FileFindInput animate its horizontal scale.
    /// </summary>
    public GameObject m_MusicFileInput = null;
    public GameObject m_MusicPlaylistInput = null;
    public bl_ScrollTitle m_blTitle = null;

    /// <summary>
    /// Native audio plug-in used for tag reading, the background file search, chart and track
    /// fetches, and the sleep timer. Start calls get_sleep_time on it without a null check, so it
    /// must be assigned.
    /// </summary>
    public MusicMgr_Android m_plugInAudio = null;

    public BottomButton m_bottomButton = null;

    //==============UI변수=====================
    public GameObject titleObject = null;
    /// <summary>
    /// Progress overlay. setMessage writes into its child named "Text", and every list item
    /// receives it as both titleObject and messageObject.
    /// </summary>
    public GameObject messageObject = null;
    /// <summary>
    /// Shown with text_messageThema while AllSoundCloudSearch_Co waits for a chart, then hidden
    /// when polling ends.
    /// </summary>
    public GameObject messageThema = null;
    public Text text_messageThema = null;
    public GameObject button = null;
    /// <summary>
    /// Start reads the VerticalScrollView from this object into m_VerticalSView. The same component
    /// type also backs the radio view.
    /// </summary>
    public GameObject fileListScroll = null;
    public GameObject playListScroll = null;
    public GameObject radioListScroll = null;
    public GameObject fileListPanel = null;
    /// <summary>
    /// Its child "Text" holds the name typed for a new playlist. makeNewPlayListFile reads it and
    /// hides the object.
    /// </summary>
    public GameObject playListInputObj = null;

    public Text SleepTime_Text = null;
    public Text SleepTimeBox_Text = null;
    public GameObject SleepTime_Sel_Obj = null;

    /// <summary>
    /// Shows the loaded playlist's file name, or a localized "empty" message while
    /// BasicMusicPlayListPreSearch starts loading.
    /// </summary>
    public Text playlistTxt = null;
    /// <summary>
    /// File-box input. EndEdit reads it as a wildcard, a subfolder name or a file name, and Yes
    /// turns it into the callback result.
    /// </summary>
    public InputField fileInput = null;
    public Text placeholder = null;
    /// <summary>
    /// setup relabels its child "Text" as "Save" or "Open" to match the OPENSAVE mode.
    /// </summary>
    public Button openSaveButton = null;
    /// <summary>
    /// While true, Update walks one queued directory per frame. It also tells showFiles to write
    /// each found file into the open all-music list.
    /// </summary>
    public bool SearchingStart = false;
    /// <summary>
    /// While true, Update moves items from the file view into the playlist in per-frame batches,
    /// counted by PlayListAdding_Count.
    /// </summary>
    public bool PlayListAddingStart = false;
    /// <summary>
    /// Index of the next file-view item that the batch add will offer to AddPlayList. It is reset
    /// to 0 by AddAllMusicFilesInPlayList.
    /// </summary>
    private int PlayListAdding_Count = 0;


    public GameObject m_AudioPlayerObj = null;
    private bl_AudioPlayer m_APlayer = null;

    /// <summary>
    /// File view: all music, sub-categories, folders, recent and favorites all rebuild this one
    /// list.
    /// </summary>
    private VerticalScrollView m_VerticalSView = null;
    /// <summary>
    /// Playlist view. Its testList is the in-memory playlist that BasicPlayListSave writes out, and
    /// every list builder scans it to mark files already added.
    /// </summary>
    private VerticalScrollViewPlayList m_VerticalSViewPlayList = null;
    /// <summary>
    /// Radio and chart view. It holds either the saved radio list or track results fetched through
    /// the plug-in.
    /// </summary>
    private VerticalScrollView m_VerticalRView = null;


    //==============내부변수=====================

    public static string SLASH = "/";
    private int recursivecall_count = 0;

    /// <summary>
    /// Radio list stream and writer. BasicRadioListAdd opens them, and WriteRadioList writes
    /// through the writer while it is still open.
    /// </summary>
    private FileStream m_AllRadioListStream = null;
    private StreamWriter m_AllRadiowriter = null;

    /// <summary>
    /// One field is used for the all-music list and for playlist files (load, save, new).
    /// AllMusicFileListClose closes whichever stream it holds at that moment.
    /// </summary>
    private FileStream m_AllMusicFileListStream = null;
    private StreamWriter m_AllMusicFilewriter = null;
    /// <summary>
    /// Opened by MusicDirListOpen at the start of a scan or search. It is written only at the end,
    /// once the merged directory list is final.
    /// </summary>
    private FileStream m_MusicDirListStream = null;
    private StreamWriter m_MusicDirwriter = null;

    private FileStream m_RecentMusicListStream = null;
    private StreamWriter m_RecentMusicwriter = null;
    private FileStream m_FavoriteMusicListStream = null;
    private StreamWriter m_FavoriteMusicwriter = null;

    /// <summary>
    /// Chart mode of the radio view: 0 to 2 are the three requested charts and 3 is favorites.
    /// AddFavoriteURLMusicList rebuilds the view only in mode 3.
    /// </summary>
    private int m_URLSubCategoryMode = 0;
    /// <summary>
    /// File-view mode set by the buttons: 0 all, 1 album, 2 artist, 3 genre, 4 folder, 5 recent, 6
    /// favorites. Drill-down views reset it to 0, while m_SubCategoryModeSave keeps the button's
    /// value for rebuilding after a search.
    /// </summary>
    private int m_SubCategoryMode = 0;
    private int m_SubCategoryModeSave = 0;
    /// <summary>
    /// List-mode flags that other components read and set through the accessors below. The code
    /// shown only stores them.
    /// </summary>
    private bool m_listMode = false;
    private bool m_listModePlayList = false;
    private bool m_listOpenModePlayList = false;
    private bool m_saveAsMode = false;

    /// <summary>
    /// Running ID for playlist entries. It restarts at 0 whenever the playlist view is reloaded,
    /// rises by one per added entry and falls by one per delete.
    /// </summary>
    private int ClipsCount = 0;

    //--------------------

    private bool firstEnter = true;
    private bool func_end = true;

    /// <summary>
    /// Queue of directories still to walk. Index 0 is the head: showFiles removes it and appends
    /// subdirectories at the tail, so the walk goes breadth first.
    /// </summary>
    List<string> dir_list = new List<string>();
    /// <summary>
    /// Directories that hold matching audio, with nested paths merged. Saved one per line to
    /// MS3D_MusicDirList.MS3 and shown by the folder view.
    /// </summary>
    List<string> music_dir_list = new List<string>();

    /// <summary>
    /// Recently played paths, newest first. AddRecentMusicList writes at most 50 of them to disk.
    /// </summary>
    List<string> recent_music_list = new List<string>();
    List<string> favorite_music_list = new List<string>();
    /// <summary>
    /// Favorite track entries. showFavoriteURLMusicFile takes the track id from the third character
    /// onward.
    /// </summary>
    List<string> favorite_url_music_list = new List<string>();

    /// <summary>
    /// Playlist file name, relative to the persistent data path. Start replaces it with the stored
    /// PlayerPrefs value only when that file still exists.
    /// </summary>
    private string m_PlayListName = "MS3D_BasicPlayList.PLT";
    /// <summary>
    /// PlayerPrefs key under which BasicMusicPlayListPreSearch stores the last playlist it loaded
    /// successfully.
    /// </summary>
    private string PlayListKey = "MS3D_playlist";

    //================================================
    private string dir = string.Empty;
    /// <summary>
    /// Folder currently shown in folder view. FolderUpDirectory climbs from it and
    /// FolderGoDirectory or ShowSubMusicFiles replace it.
    /// </summary>
    private string Folderdir = string.Empty;
    /// <summary>
    /// Extensions from setup, each stored with a leading dot, in the order given. Yes tries them in
    /// that order.
    /// </summary>
    List<string> extensions = new List<string>();
    /// <summary>
    /// Case-insensitive regex that file names must match. An empty string means no filtering.
    /// setup, checkWildCard and FolderButton overwrite it, and most list builders check it.
    /// </summary>
    private string filter = string.Empty;
    /// <summary>
    /// The filter the file box last listed with. EndEdit re-lists the folder only when the new
    /// filter differs from it.
    /// </summary>
    private string lastfilter = string.Empty;
    OPENSAVE openSave;

    /// <summary>
    /// Invoked by Yes with the chosen path. It must be assigned by the owner of the file box.
    /// </summary>
    public Del2 callbackYes;
    public Del1 callbackNo;

    /// <summary>
    /// Exact, case-sensitive match against the loaded favorite entries. A null path or an empty
    /// list gives false without searching.
    /// </summary>
    public bool ContainsInFavoriteURLList(string path)
    {
        if (favorite_url_music_list.Count > 0 && path != null)
        {
            return favorite_url_music_list.Contains(path);
        }
        return false;
    }

    /// <summary>
    /// Same test as the URL variant, against the favorite file paths loaded by
    /// FavoriteMusicListPreSearch or changed by AddFavoriteMusicList.
    /// </summary>
    public bool ContainsInFavoriteList(string path)
    {
        if (favorite_music_list.Count > 0 && path != null)
        {
            return favorite_music_list.Contains(path);

        }
        return false;
    }

    public void SetSaveAsMode(bool mode)
    {
        m_saveAsMode = mode;
    }

    public void ShowListMarkPlayList()
    {
        m_VerticalSViewPlayList.showListMark();
    }

    public bool GetlistModePlayList()
    {
        return m_listModePlayList;
    }

    public void SetlistModePlayList(bool mode)
    {
        m_listModePlayList = mode;
    }

    public bool GetlistOpenModePlayList()
    {
        return m_listOpenModePlayList;
    }
    public void SetlistOpenModePlayList(bool mode)
    {
        m_listOpenModePlayList = mode;
    }
    public void ShowListMark()
    {
        m_VerticalSView.showListMark();
    }

    public bool GetlistMode()
    {
        return m_listMode;
    }
    public void SetlistMode(bool mode)
    {
        m_listMode = mode;
    }

    /// <summary>
    /// Current view mode (0 to 6). Drill-down views report 0 here, while GetSubCategoryModeSave
    /// still returns the button that led to them.
    /// </summary>
    public int GetSubCategoryMode()
    {
        return m_SubCategoryMode;
    }
    public int GetSubCategoryModeSave()
    {
        return m_SubCategoryModeSave;
    }

    public void SetSubCategoryMode(int mode)
    {
        m_SubCategoryMode = mode;
    }


    /// <summary>
    /// Stops any coroutine still running on this component before Start launches PreSearch and the
    /// sleep countdown.
    /// </summary>
    void Awake()
    {
        StopAllCoroutines();
    }

    // Use this for initialization
    void Start()
    {
        // Resets the scan and batch-add state, so Update does nothing until a scan or a batch add
        // is requested.
        SearchingStart = false;
        firstEnter = true;
        PlayListAddingStart = false;
        PlayListAdding_Count = 0;
        func_end = true;

        m_SubCategoryMode = 0;
        m_listMode = false;
        dir_list.Clear();
        music_dir_list.Clear();
        recursivecall_count = 0;

        // The components are fetched once here. Later methods use the scroll-view fields without
        // null checks, so these objects must carry the components.
        if( m_AudioPlayerObj != null )
        {
            m_APlayer = m_AudioPlayerObj.GetComponent<bl_AudioPlayer>();
        }

        if (fileListScroll != null)
        {
            m_VerticalSView = fileListScroll.GetComponent<VerticalScrollView>();
        }

        if (playListScroll != null)
        {
            m_VerticalSViewPlayList = playListScroll.GetComponent<VerticalScrollViewPlayList>();
        }

        if (radioListScroll != null)
        {
            m_VerticalRView = radioListScroll.GetComponent<VerticalScrollView>();
        }

        // The first folder defaults to four levels above the persistent data path (see
        // SetStartingDirectory).
        if (dir == string.Empty)
        {
            SetStartingDirectory();
        }

        string datapath = Application.persistentDataPath;

        // A stored name is used only if its file exists. Otherwise m_PlayListName keeps its field
        // default, as it does when no key is stored.
        if (PlayerPrefs.HasKey(PlayListKey))
        {
            string test_playlist_name = PlayerPrefs.GetString(PlayListKey);
            if (File.Exists(datapath + "/" + test_playlist_name))
            {
                m_PlayListName = test_playlist_name;
            }
        }
        else
        {
            m_PlayListName = "MS3D_BasicPlayList.PLT";
        }

        // Saved lists are loaded in a coroutine after a short wait, not inside Start itself.
        StartCoroutine(PreSearch());

        // A timer left running is still counted by the plug-in, so the remaining-time display is
        // restarted for it. It is started by name so that SetSleepTimeButton can stop it with
        // StopCoroutine("sleepTimeShow").
        if (m_plugInAudio.get_sleep_time() > 0)
        {
            StartCoroutine("sleepTimeShow");
        }
    }

    /// <summary>
    /// Loads every saved list once, in this order. The playlist is loaded before the all-music list
    /// because AllMusicFileListPreSearch marks files already in the playlist as "List&gt;&gt;";
    /// with the order reversed, no file would be marked. The intro service is stopped 0.01 s after
    /// loading ends.
    /// </summary>
    IEnumerator PreSearch()
    {
        yield return new WaitForSeconds(0.01f);

        FavoriteMusicListPreSearch();
        FavoriteURLMusicListPreSearch();
        BasicMusicPlayListPreSearch();
        AllMusicFileListPreSearch(false);
        MusicDirListPreSearch();
        RecentMusicListPreSearch();

        yield return new WaitForSeconds(0.01f);
        m_plugInAudio.stopIntroService();

    }

    /// <summary>
    /// Advances two incremental jobs, each spread over frames so a large folder tree or a long list
    /// does not stall one frame. The jobs are the folder walk (SearchingStart) and the batch add to
    /// the playlist (PlayListAddingStart).
    /// </summary>
    void Update()
    {

        if (SearchingStart)
        {
            // On the first frame of a scan the queue is still empty, so firstEnter alone starts it
            // with dir. After that the head of dir_list is walked each frame.
            if (dir_list.Count > 0 || firstEnter)
            {
                if (firstEnter)
                {
                    // The list files opened here stay open across frames until the queue empties
                    // below or searchingCancel runs.
                    AllMusicFileListOpen();
                    MusicDirListOpen();
                    music_dir_list.Clear();

                    showFiles(dir);
                }
                else
                {
                    // A folder the app may not read is taken off the queue, and the working
                    // directory that showFiles may have changed is put back.
                    string path0 = Directory.GetCurrentDirectory();
                    try
                    {
                        showFiles(dir_list[0]);
                    }
                    catch (UnauthorizedAccessException)
                    {
                        Directory.SetCurrentDirectory(path0);
                        dir_list.RemoveAt(0);
                    }
                }
                // From here on showFiles pops the head of dir_list after listing it. On the first
                // frame dir was never queued, so nothing is popped.
                firstEnter = false;
            }

            // This can also happen on the first frame, when dir has no subdirectories left after
            // the skip list.
            if (dir_list.Count == 0)
            {
                messageObject.SetActive(false);
                m_VerticalSView.MakeMusicFileList(1, false);
                SearchingStart = false;
                firstEnter = true;
                AllMusicFileListClose();
                // Directories are written only now, because the merging in showFiles can rewrite
                // entries added earlier in the walk.
                for (int i = 0; i < music_dir_list.Count; i++)
                {
                    m_MusicDirwriter.WriteLine(music_dir_list[i]);
                }
                MusicDirListClose();
            }

        }

        if (PlayListAddingStart)
        {

            // Batch size grows with the list: more than 100 items gives 5 per frame, more than 50
            // gives 3, otherwise 1. For example, 120 items take 24 frames.
            int Adding_Cnt = 1;
            if (m_VerticalSView.testList.Count > 50)
            {
                Adding_Cnt = 3;
            }
            if (m_VerticalSView.testList.Count > 100)
            {
                Adding_Cnt = 5;
            }
            for (int i = 0; i < Adding_Cnt; i++)
            {
                // Checked again inside the loop because finishing the list on an earlier pass
                // clears the flag, which ends the remaining passes of this frame.
                if (PlayListAddingStart)
                {
                    // Guards the index in case the file view shrank while the batch add was
                    // running.
                    if (PlayListAdding_Count < m_VerticalSView.testList.Count)
                    {
                        AddPlayList(PlayListAdding_Count, true);
                    }
                    PlayListAdding_Count++;
                    // After the last item, the playlist view is rebuilt and the file saved once,
                    // instead of once per added file.
                    if (PlayListAdding_Count >= m_VerticalSView.testList.Count)
                    {
                        m_VerticalSViewPlayList.MakeMusicPlayListList();
                        messageObject.SetActive(false);
                        PlayListAddingStart = false;
                        BasicPlayListSave();
                    }
                }
            }

        }


    }


    /// <summary>
    /// Stops the batch add where it is. Entries already added stay in the in-memory playlist, but
    /// this method does not save them.
    /// </summary>
    public void StopPlayListAdding()
    {
        messageObject.SetActive(false);
        PlayListAddingStart = false;
    }


    /// <summary>
    /// Puts pathName at the front and rewrites the whole recent file. The same path played twice
    /// appears twice, because there is no duplicate check.
    /// </summary>
    public void AddRecentMusicList(string pathName)
    {
        recent_music_list.Insert(0, pathName);
        for (int i = 50; i < recent_music_list.Count; i++)
        {
            recent_music_list.RemoveAt(i);
        }

        string RecentMusicList_Name = Application.persistentDataPath + "/MS3D_RecentMusicList.MS3";
        string VerAppleEdit = "Ver 1.0.1";

        // FileMode.Create truncates an existing file, so the header, version and entries are
        // written fresh each time.
        m_RecentMusicListStream = new FileStream(RecentMusicList_Name, FileMode.Create, FileAccess.Write);
        if (m_RecentMusicListStream == null)
        {
            return;
        }
        // Written as UTF-16 (Encoding.Unicode), the encoding every reader here uses. A file in
        // another encoding would fail the header check and load as empty.
        m_RecentMusicwriter = new StreamWriter(m_RecentMusicListStream, Encoding.Unicode);
        m_RecentMusicwriter.WriteLine("MS3D Recent Music List");
        m_RecentMusicwriter.WriteLine(VerAppleEdit);
        // At most the first 50 entries go to disk, so older entries beyond that are not reloaded.
        for (int i = 0; i < recent_music_list.Count && i < 50; i++)
        {
            m_RecentMusicwriter.WriteLine(recent_music_list[i]);
        }
        m_RecentMusicwriter.Close();
        m_RecentMusicListStream.Close();

    }

    /// <summary>
    /// Replaces recent_music_list with the saved paths that still exist as files. A missing file or
    /// a wrong header leaves the in-memory list unchanged.
    /// </summary>
    void RecentMusicListPreSearch()
    {
        string RecentMusicList_Name = Application.persistentDataPath + "/MS3D_RecentMusicList.MS3";
        if (!File.Exists(RecentMusicList_Name))
        {

            return;
        }

        m_RecentMusicListStream = new FileStream(RecentMusicList_Name, FileMode.Open, FileAccess.Read);
        if (m_RecentMusicListStream == null)
        {
            return;
        }

        // Read a text file and make list
        using (StreamReader stream = new StreamReader(m_RecentMusicListStream, Encoding.Unicode))
        {
            if (stream == null)
            {
                m_RecentMusicListStream.Close();
                return;
            }

            string line = stream.ReadLine();
            // The first line must equal the header text exactly. Any other file at this path is
            // ignored.
            if (line == null || line != "MS3D Recent Music List")
            {
                stream.Close();
                m_RecentMusicListStream.Close();
                return;
            }

            // The version line is read and discarded, and its value is never compared.
            stream.ReadLine();
            if (line == null)
            {
                stream.Close();
                m_RecentMusicListStream.Close();
                return;
            }

            recent_music_list.Clear();
            while ((line = stream.ReadLine()) != null)
            {
                // Paths whose files are gone are dropped here. The file on disk keeps them until
                // AddRecentMusicList rewrites it.
                if (File.Exists(line))
                {
                    recent_music_list.Add(line);
                }
                else
                {
                    Debug.Log("Unity : The file does not exist: " + line);
                }
            }
            stream.Close();
            m_RecentMusicListStream.Close();
        }
    }

    /// <summary>
    /// Rewrites the recent file with the first 50 entries, but only when the list holds more than
    /// 50; otherwise it returns before touching the file.
    /// </summary>
    void RecentMusicListPreUpdate()
    {

    string RecentMusicList_Name = Application.persistentDataPath + "/MS3D_RecentMusicList.MS3";
        string VerAppleEdit = "Ver 1.0.1";
        if (recent_music_list.Count <= 50)
        {
            return;
        }

        m_RecentMusicListStream = new FileStream(RecentMusicList_Name, FileMode.Create, FileAccess.Write);
        m_RecentMusicwriter = new StreamWriter(m_RecentMusicListStream, Encoding.Unicode);
        if (m_RecentMusicListStream == null)
        {
            return;
        }
        m_RecentMusicwriter.WriteLine("MS3D Recent Music List");
        m_RecentMusicwriter.WriteLine(VerAppleEdit);
        for (int i = 0; i < recent_music_list.Count && i < 50; i++)
        {
            m_RecentMusicwriter.WriteLine(recent_music_list[i]);
        }
        m_RecentMusicwriter.Close();
        m_RecentMusicListStream.Close();

    }

    /// <summary>
    /// With addOrdel true, pathName goes to the front of the list; with false, its first match is
    /// removed. The file is then rewritten in full and the favorite marks in the file view are
    /// refreshed.
    /// </summary>
    public void AddFavoriteMusicList(string pathName, bool addOrdel)
    {
        if (addOrdel)
        {
            favorite_music_list.Insert(0, pathName);
        }
        else
        {
            favorite_music_list.Remove(pathName);
        }


        string FavoriteMusicList_Name = Application.persistentDataPath + "/MS3D_FavoriteMusicList.MS3";
        string VerAppleEdit = "Ver 1.0.1";

        m_FavoriteMusicListStream = new FileStream(FavoriteMusicList_Name, FileMode.Create, FileAccess.Write);
        if (m_FavoriteMusicListStream == null)
        {
            return;
        }
        m_FavoriteMusicwriter = new StreamWriter(m_FavoriteMusicListStream, Encoding.Unicode);
        m_FavoriteMusicwriter.WriteLine("MS3D Favorite Music List");
        m_FavoriteMusicwriter.WriteLine(VerAppleEdit);
        for (int i = 0; i < favorite_music_list.Count; i++)
        {
            m_FavoriteMusicwriter.WriteLine(favorite_music_list[i]);
        }
        m_FavoriteMusicwriter.Close();
        m_FavoriteMusicListStream.Close();

        m_VerticalSView.Update_favorite();

        // In favorites mode (6) the visible list itself is rebuilt, so an added or removed entry
        // shows up at once.
        if (m_SubCategoryMode == 6)
        {
            showFavoriteMusicFile();
        }

    }

    /// <summary>
    /// Same add-or-remove and rewrite as AddFavoriteMusicList, for the track entries of the radio
    /// view.
    /// </summary>
    public void AddFavoriteURLMusicList(string pathName, bool addOrdel)
    {
        if (addOrdel)
        {
            favorite_url_music_list.Insert(0, pathName);
        }
        else
        {
            favorite_url_music_list.Remove(pathName);
        }


        string FavoriteMusicURLList_Name = Application.persistentDataPath + "/MS3D_FavoriteURLMusicList.MS3";
        string VerAppleEdit = "Ver 1.0.1";

        FileStream tm_URLListStream = new FileStream(FavoriteMusicURLList_Name, FileMode.Create, FileAccess.Write);
        if (tm_URLListStream == null)
        {
            return;
        }
        StreamWriter m_urlwriter = new StreamWriter(tm_URLListStream, Encoding.Unicode);
        m_urlwriter.WriteLine("MS3D Favorite URL Music List");
        m_urlwriter.WriteLine(VerAppleEdit);
        for (int i = 0; i < favorite_url_music_list.Count; i++)
        {
            m_urlwriter.WriteLine(favorite_url_music_list[i]);
        }
        m_urlwriter.Close();
        tm_URLListStream.Close();

        m_VerticalRView.Update_favorite();

        // In mode 3 the favorites view is rebuilt, which fetches every entry again through the
        // plug-in.
        if (m_URLSubCategoryMode == 3)
        {
            showFavoriteURLMusicFile();
        }

    }



    /// <summary>
    /// Loads favorite paths the same way RecentMusicListPreSearch loads recent ones, dropping paths
    /// whose files no longer exist.
    /// </summary>
    void FavoriteMusicListPreSearch()
    {
        string FavoriteMusicList_Name = Application.persistentDataPath + "/MS3D_FavoriteMusicList.MS3";


        if (!File.Exists(FavoriteMusicList_Name))
        {
            return;
        }

        m_FavoriteMusicListStream = new FileStream(FavoriteMusicList_Name, FileMode.Open, FileAccess.Read);
        if (m_FavoriteMusicListStream == null)
        {
            return;
        }

        // Read a text file and make list
        using (StreamReader stream = new StreamReader(m_FavoriteMusicListStream, Encoding.Unicode))
        {
            if (stream == null)
            {
                m_FavoriteMusicListStream.Close();
                return;
            }

            string line = stream.ReadLine();
            if (line == null || line != "MS3D Favorite Music List")
            {
                stream.Close();
                m_FavoriteMusicListStream.Close();
                return;
            }

            stream.ReadLine();
            if (line == null)
            {
                stream.Close();
                m_FavoriteMusicListStream.Close();
                return;
            }

            favorite_music_list.Clear();
            while ((line = stream.ReadLine()) != null)
            {
                if (File.Exists(line))
                {
                    favorite_music_list.Add(line);
                }
                else
                {
                    Debug.Log("Unity : The file does not exist: " + line);
                }
            }
            Debug.Log("Unity : showFavoriteMusicFile ::: " + favorite_music_list.Count);
            stream.Close();
            m_FavoriteMusicListStream.Close();
        }


    }

    /// <summary>
    /// Entries are kept without an existence check, since they are track references and not local
    /// files.
    /// </summary>
    void FavoriteURLMusicListPreSearch()
    {

        string FavoriteMusicURLList_Name = Application.persistentDataPath + "/MS3D_FavoriteURLMusicList.MS3";

        if (!File.Exists(FavoriteMusicURLList_Name))
        {
            return;
        }

        FileStream tm_URLListStream = new FileStream(FavoriteMusicURLList_Name, FileMode.Open, FileAccess.Read);
        if (tm_URLListStream == null)
        {
            return;
        }

        // Read a text file and make list
        using (StreamReader stream = new StreamReader(tm_URLListStream, Encoding.Unicode))
        {
            if (stream == null)
            {
                tm_URLListStream.Close();
                return;
            }

            string line = stream.ReadLine();
            if (line == null || line != "MS3D Favorite URL Music List")
            {
                stream.Close();
                tm_URLListStream.Close();
                return;
            }

            stream.ReadLine();
            if (line == null)
            {
                stream.Close();
                tm_URLListStream.Close();
                return;
            }

            favorite_url_music_list.Clear();
            while ((line = stream.ReadLine()) != null)
            {
                favorite_url_music_list.Add(line);
            }
            stream.Close();
            tm_URLListStream.Close();
        }


    }

    /// <summary>
    /// Loads saved music directories and normalizes each one. Each directory is made the working
    /// directory and then read back, so the stored form is the absolute path the OS resolved. The
    /// original working directory is restored at the end.
    /// </summary>
    void MusicDirListPreSearch()
    {
        string MusicDirList_Name = Application.persistentDataPath + "/MS3D_MusicDirList.MS3";
        if (!File.Exists(MusicDirList_Name))
        {
            return;
        }

        m_MusicDirListStream = new FileStream(MusicDirList_Name, FileMode.Open, FileAccess.Read);
        if (m_MusicDirListStream == null)
        {
            return;
        }

        // Read a text file and make list
        using (StreamReader stream = new StreamReader(m_MusicDirListStream, Encoding.Unicode))
        {
            if (stream == null)
            {
                m_AllMusicFileListStream.Close();
                return;
            }

            string line = stream.ReadLine();
            if (line == null || line != "MS3D Music Directory List")
            {
                stream.Close();
                m_MusicDirListStream.Close();
                return;
            }

            stream.ReadLine();
            if (line == null)
            {
                stream.Close();
                m_MusicDirListStream.Close();
                return;
            }

            // set to current directory
            music_dir_list.Clear();
            // Saved so that the working directory changed inside the loop can be put back once
            // every entry is read.
            string path0 = Directory.GetCurrentDirectory();
            while ((line = stream.ReadLine()) != null)
            {
                if (Directory.Exists(line))
                {
                    Directory.SetCurrentDirectory(line);
                    line = Directory.GetCurrentDirectory();
                    music_dir_list.Add(line);
                }
                else
                {
                    Debug.Log("Unity : The file does not exist: " + line);
                }
            }
            Directory.SetCurrentDirectory(path0);
            stream.Close();
            m_MusicDirListStream.Close();
        }
    }


    /// <summary>
    /// Reloads the playlist view from m_PlayListName. Records are a path line followed by a
    /// duration line, and IDs are numbered from 1 in file order. The label first shows the "empty"
    /// text and changes to the file name only after a successful read.
    /// </summary>
    public void BasicMusicPlayListPreSearch()
    {
        string BasicPlayList_Name = Application.persistentDataPath + "/" + m_PlayListName;

        // IDs restart here, so entries get the same numbers every time the same file is loaded.
        ClipsCount = 0;
        m_VerticalSViewPlayList.Init_VerticalScrollView();
        if (Application.systemLanguage == SystemLanguage.Korean)
        {
            playlistTxt.text = "리스트가 비어 있습니다.";
        }
        else
        {
            playlistTxt.text = "Play list is empty.";
        }

        if (!File.Exists(BasicPlayList_Name))
        {
            return;
        }

        m_AllMusicFileListStream = new FileStream(BasicPlayList_Name, FileMode.Open, FileAccess.Read);
        if (m_AllMusicFileListStream == null)
        {
            return;
        }

        // Read a text file and make list
        using (StreamReader stream = new StreamReader(m_AllMusicFileListStream, Encoding.Unicode))
        {
            if (stream == null)
            {
                m_AllMusicFileListStream.Close();
                return;
            }

            string line = stream.ReadLine();
            if (line == null || line != "MS3D Basic Play List")
            {
                stream.Close();
                m_AllMusicFileListStream.Close();
                return;
            }

            stream.ReadLine();
            if (line == null)
            {
                stream.Close();
                m_AllMusicFileListStream.Close();
                m_VerticalSViewPlayList.MakeMusicPlayListList();
                return;
            }

            while ((line = stream.ReadLine()) != null)
            {
                if (File.Exists(line))
                {
                    string l_duration = "0";

                    if ((l_duration = stream.ReadLine()) == null)
                    {
                        break;
                    }

                    // The ID is assigned only after the duration line was read, so a record cut
                    // off at the end of the file gets no number.
                    ClipsCount++;

                    VerticalScrollViewPlayList.MusicPlayList p = new VerticalScrollViewPlayList.MusicPlayList();
                    p.ID = ClipsCount;
                    p.dir = line;
                    p.attribute = "musicfile";
                    p.duration = l_duration;


                    m_VerticalSViewPlayList.testList.Add(p);

                }
                else
                {
                    Debug.Log("Unity : The file does not exist: " + line);
                }

            }

            // The view is rebuilt once, after the whole file has been read.
            m_VerticalSViewPlayList.MakeMusicPlayListList();

            stream.Close();
            m_AllMusicFileListStream.Close();

            // The name is stored only after a successful load, so Start restores only a playlist
            // that loaded at least once.
            PlayerPrefs.SetString(PlayListKey, m_PlayListName);

            if (playlistTxt != null)
            {
                playlistTxt.text = m_PlayListName;
            }
            else
            {
                if (Application.systemLanguage == SystemLanguage.Korean)
                {
                    playlistTxt.text = "리스트가 비어 있습니다.";
                }
                else
                {
                    playlistTxt.text = "Play list is empty.";
                }
            }

        }
    }

    /// <summary>
    /// Overwrites the current playlist file with the playlist view's entries in order, two lines
    /// each. IDs are not stored; they are reassigned on the next load.
    /// </summary>
    public void BasicPlayListSave()
    {
        string BasicPlayList_Name = Application.persistentDataPath + "/" + m_PlayListName;
        string VerAppleEdit = "Ver 1.0.1";

        m_AllMusicFileListStream = new FileStream(BasicPlayList_Name, FileMode.Create, FileAccess.Write);
        m_AllMusicFilewriter = new StreamWriter(m_AllMusicFileListStream, Encoding.Unicode);
        m_AllMusicFilewriter.WriteLine("MS3D Basic Play List");
        m_AllMusicFilewriter.WriteLine(VerAppleEdit);
        for (int i = 0; i < m_VerticalSViewPlayList.testList.Count; i++)
        {
            m_AllMusicFilewriter.WriteLine(m_VerticalSViewPlayList.testList[i].dir);
            m_AllMusicFilewriter.WriteLine(m_VerticalSViewPlayList.testList[i].duration);
        }

        m_AllMusicFilewriter.Close();
        m_AllMusicFileListStream.Close();

    }


    /// <summary>
    /// Fills the file view from the all-music list. Records are six lines: path, title, album,
    /// artist, genre, duration. When titleflag is true, each row shows the tag title instead of the
    /// file name. A record cut short at the end of the file is dropped by the breaks.
    /// </summary>
    void AllMusicFileListPreSearch(bool titleflag)
    {
        string AllMusic_Name = Application.persistentDataPath + "/MS3D_AllMusicList.MS3";

        // Cleared first, so a missing or invalid list file leaves an empty view instead of stale
        // rows.
        m_VerticalSView.Init_VerticalScrollView();

        if (!File.Exists(AllMusic_Name))
        {
            return;
        }

        m_AllMusicFileListStream = new FileStream(AllMusic_Name, FileMode.Open, FileAccess.Read);
        if (m_AllMusicFileListStream == null)
        {
            return;
        }


        // Read a text file and make list
        using (StreamReader stream = new StreamReader(m_AllMusicFileListStream, Encoding.Unicode))
        {
            if (stream == null)
            {
                m_AllMusicFileListStream.Close();
                return;
            }

            string line = stream.ReadLine();
            if (line == null || line != "MS3D All Music List")
            {
                stream.Close();
                m_AllMusicFileListStream.Close();
                return;
            }

            stream.ReadLine();
            if (line == null)
            {
                stream.Close();
                m_AllMusicFileListStream.Close();
                return;
            }

            while ((line = stream.ReadLine()) != null)
            {
                string fileName = Path.GetFileName(line);

                string l_title;
                if ((l_title = stream.ReadLine()) == null)
                {
                    break;
                }
                string l_album;
                if ((l_album = stream.ReadLine()) == null)
                {
                    break;
                }
                string l_artist;
                if ((l_artist = stream.ReadLine()) == null)
                {
                    break;
                }
                string l_genre;
                if ((l_genre = stream.ReadLine()) == null)
                {
                    break;
                }
                string l_duration;
                if ((l_duration = stream.ReadLine()) == null)
                {
                    break;
                }
                // The filter is tested only after all six lines are consumed. A continue before
                // that would leave the reader in the middle of a record and shift every later
                // field.
                if (filter != string.Empty && !Regex.IsMatch(fileName, filter, RegexOptions.IgnoreCase))
                {
                    continue;
                }

                VerticalScrollView.MusicFile p = new VerticalScrollView.MusicFile();
                try
                {
                    if (!titleflag)
                    {
                        p.Text = fileName;
                    }
                    else
                    {
                        p.Text = l_title;
                    }
                    p.Directory = line;
                    bool isAddList = false;
                    // Linear search of the playlist for each file. Rows already in the playlist
                    // show "List>>", the same text AddPlayList sets after adding one.
                    for (int i = 0; i < m_VerticalSViewPlayList.testList.Count; i++)
                    {
                        if (m_VerticalSViewPlayList.testList[i].dir == p.Directory)
                        {
                            isAddList = true;
                            break;
                        }
                    }
                    if (isAddList)
                    {
                        p.ListAdd = "List>>";
                    }
                    else
                    {
                        p.ListAdd = "Add";
                    }
                    p.selected = false;
                    p.FileFindObj = this.gameObject;
                    p.m_AudioPlayerObj = m_AudioPlayerObj;
                    p.titleObject = messageObject;
                    p.messageObject = messageObject;
                    p.playListScroll = playListScroll;
                    p.title = l_title;
                    p.album = l_album;
                    p.artist = l_artist;
                    p.genre = l_genre;
                    p.duration = l_duration;
                    p.MF = p;

                }
                catch
                {
                    break;
                }

                m_VerticalSView.testList.Add(p);

            }

            // Make File List in the MusicFileList
            m_VerticalSView.MakeMusicFileList(1, false);

            stream.Close();
            m_AllMusicFileListStream.Close();
        }


    }


    /// <summary>
    /// Fills the radio view from the saved list. Records are five lines: title, address, genre,
    /// user, language. User goes into album and language into artist, which is how
    /// BasicRadioListAdd reads them back.
    /// </summary>
    public void AllRadioListPreSearch()
    {
        string AllRadioList_Name = Application.persistentDataPath + "/MS3D_AllRadioList.MS3";

        m_VerticalRView.Init_VerticalScrollView();

        if (!File.Exists(AllRadioList_Name))
        {
            return;
        }

        m_AllRadioListStream = new FileStream(AllRadioList_Name, FileMode.Open, FileAccess.Read);
        if (m_AllRadioListStream == null)
        {
            return;
        }


        // Read a text file and make list
        using (StreamReader stream = new StreamReader(m_AllRadioListStream, Encoding.Unicode))
        {
            if (stream == null)
            {
                m_AllRadioListStream.Close();
                return;
            }

            string line = stream.ReadLine();
            if (line == null || line != "MS3D All Radio List")
            {
                stream.Close();
                m_AllRadioListStream.Close();
                return;
            }

            stream.ReadLine();
            if (line == null)
            {
                stream.Close();
                m_AllRadioListStream.Close();
                return;
            }

            while ((line = stream.ReadLine()) != null)
            {

                string r_dir;
                if ((r_dir = stream.ReadLine()) == null)
                {
                    break;
                }
                string r_genre;
                if ((r_genre = stream.ReadLine()) == null)
                {
                    break;
                }
                string r_user;
                if ((r_user = stream.ReadLine()) == null)
                {
                    break;
                }

                string r_language;
                if ((r_language = stream.ReadLine()) == null)
                {
                    break;
                }

                // Radio rows reuse MusicFile: Text and title both hold the title line, Directory
                // holds the address, and duration stays empty.
                VerticalScrollView.MusicFile p = new VerticalScrollView.MusicFile();
                try
                {
                    p.Text = line;
                    p.Directory = r_dir;
                    p.ListAdd = "Add";
                    p.selected = false;
                    p.FileFindObj = this.gameObject;
                    p.m_AudioPlayerObj = m_AudioPlayerObj;
                    p.titleObject = messageObject;
                    p.messageObject = messageObject;
                    p.playListScroll = playListScroll;
                    p.title = line;
                    p.album = r_user;
                    p.artist = r_language;
                    p.genre = r_genre;
                    p.duration = string.Empty;
                    p.MF = p;
                }
                catch
                {
                    break;
                }

                m_VerticalRView.testList.Add(p);

            }

            // Make File List in the MusicFileList
            m_VerticalRView.isThumbnail = false;
            m_VerticalRView.MakeMusicFileList(0, true);

            stream.Close();
            m_AllRadioListStream.Close();


        }


    }

    /// <summary>
    /// Looks only at entries loaded into the radio view. Lines written earlier in the same
    /// BasicRadioListAdd call are not in testList and do not count.
    /// </summary>
    public bool isExistRadioList(string url)
    {
        for (int i = 0; i < m_VerticalRView.testList.Count; i++)
        {
            if (m_VerticalRView.testList[i].Directory == url)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Writes through m_AllRadiowriter, which must already be open. In the shown code only
    /// BasicRadioListAdd opens it, immediately before calling this.
    /// </summary>
    public void WriteRadioList(string title, string url, string genre, string language, string user)
    {
        if (!isExistRadioList(url))
        {
            m_AllRadiowriter.WriteLine(title);
            m_AllRadiowriter.WriteLine(url);
            m_AllRadiowriter.WriteLine(genre);
            m_AllRadiowriter.WriteLine(language);
            m_AllRadiowriter.WriteLine(user);
        }
    }

    /// <summary>
    /// Rewrites the radio file: first every entry in the radio view, then the four built-in
    /// stations whose addresses are not already listed. Run without AllRadioListPreSearch first,
    /// the view is empty and the file ends up holding only the built-ins.
    /// </summary>
    public void BasicRadioListAdd()
    {
        string AllRadioList_Name = Application.persistentDataPath + "/MS3D_AllRadioList.MS3";
        string VerAppleEdit = "Ver 1.0.1";

        m_AllRadioListStream = new FileStream(AllRadioList_Name, FileMode.Create, FileAccess.Write);
        m_AllRadiowriter = new StreamWriter(m_AllRadioListStream, Encoding.Unicode);
        m_AllRadiowriter.WriteLine("MS3D All Radio List");
        m_AllRadiowriter.WriteLine(VerAppleEdit);
        for (int i = 0; i < m_VerticalRView.testList.Count; i++)
        {

            m_AllRadiowriter.WriteLine(m_VerticalRView.testList[i].title);
            m_AllRadiowriter.WriteLine(m_VerticalRView.testList[i].Directory);
            m_AllRadiowriter.WriteLine(m_VerticalRView.testList[i].genre);
            m_AllRadiowriter.WriteLine(m_VerticalRView.testList[i].album); // user
            m_AllRadiowriter.WriteLine(m_VerticalRView.testList[i].artist); // language

        }

        WriteRadioList("M4U Cast", "http://m4u.saycast.com", "Sayradio broadcast", "kor", "basic");
        WriteRadioList("Ballade Top20", "http://ch02.saycast.com/", "Sayradio broadcast", "kor", "basic");
        WriteRadioList("Dance Top20", "http://ch03.saycast.com/", "Sayradio broadcast", "kor", "basic");
        WriteRadioList("181.fm 90s Country", "http://relay.181.fm:8050/;?.mp3", "Contry", "eng", "basic");

        

        m_AllRadiowriter.Close();
        m_AllRadioListStream.Close();
    }


    /// <summary>
    /// Coroutine wrapper so that buttons can start the chart fetch.
    /// </summary>
    public void AllSoundCloudSearch(int mode)
    {
        StartCoroutine(AllSoundCloudSearch_Co(mode));
    }

    /// <summary>
    /// Polls the plug-in's chart thread. A status of -1 is cleared to 0 first, and a request is
    /// made only at status 0 or 3; any other status ends the coroutine at once. Modes 0 to 2
    /// request a named chart, and mode 3 shows favorites without polling. Other modes send no
    /// request but still poll and rebuild from whatever chart the plug-in holds.
    /// </summary>
    IEnumerator AllSoundCloudSearch_Co(int mode)
    {
        Debug.Log(" Unity : DPM Search -->");
        int status;
        status = m_plugInAudio.soundcloud_get_thread_status();
        if (status == -1)
        {
            m_plugInAudio.soundcloud_clear_thread_status();
            status = 0;
        }

        Debug.Log(" Unity : DPM status --> " + status);
        if (status == 0 || status == 3)
        {
            Debug.Log(" Unity : DPM status In --> " + status);
            if (mode == 0)
            {
                text_messageThema.text = "loading sleeping sound...";
                messageThema.SetActive(true);
                m_plugInAudio.soundcloud_get_chart("Sleepy sound");
                m_URLSubCategoryMode = 0;

            }
            else if (mode == 1)
            {
                text_messageThema.text = "loading natural sound...";
                messageThema.SetActive(true);
                m_plugInAudio.soundcloud_get_chart("Natural sound");
                m_URLSubCategoryMode = 1;
            }
            else if (mode == 2)
            {
                text_messageThema.text = "loading study sound...";
                messageThema.SetActive(true);
                m_plugInAudio.soundcloud_get_chart("Study sound");
                m_URLSubCategoryMode = 2;
            }
            else if (mode == 3)
            {
                FavoriteURLMusicFileButton();
                m_VerticalRView.isThumbnail = true;
                m_URLSubCategoryMode = 3;
                // Favorites are built synchronously by showFavoriteURLMusicFile, so there is
                // nothing to poll.
                yield break;
            }

            // Checks every 0.1 s with no time limit. Status 3 ends the wait as a result, and -1
            // ends it with the view left as it was.
            while (true)
            {
                yield return new WaitForSeconds(0.1f);
                status = m_plugInAudio.soundcloud_get_thread_status();
                if (status == -1)
                {
                    break;
                }

                if (status == 3)
                {
                    break;
                }
            }

            messageThema.SetActive(false);

            if (status == -1)
            {
                yield break;
            }

            // The previous list is cleared only after a successful fetch, so a failed one keeps
            // the old rows on screen.
            m_VerticalRView.Init_VerticalScrollView();
            Debug.Log(" Unity : DPM -->");
            // Items are read by index 0 to size - 1 from the plug-in's chart list.
            int size = m_plugInAudio.sc_get_chartlist_size();
            Debug.Log(" Unity : DPM -->" + size);
            for (int i = 0; i < size; i++)
            {
                string id = string.Empty;
                string artwork_url = m_plugInAudio.sc_get_chartlist_artwork_url(i);
                Debug.Log(" Unity : DPM --> artwork" + artwork_url);
                string title = m_plugInAudio.sc_get_chartlist_title(i);
                Debug.Log(" Unity : DPM --> title " + title);
                string license = m_plugInAudio.sc_get_chartlist_license(i);
                id = m_plugInAudio.sc_get_chartlist_id(i);
                VerticalScrollView.MusicFile p = new VerticalScrollView.MusicFile();
                try
                {
                    p.Text = title;
                    // For chart rows, Directory holds the artwork address and id holds the track
                    // id.
                    p.Directory = artwork_url;
                    p.ListAdd = "SCloud";
                    p.selected = false;
                    p.FileFindObj = this.gameObject;
                    p.m_AudioPlayerObj = m_AudioPlayerObj;
                    p.titleObject = messageObject;
                    p.messageObject = messageObject;
                    p.playListScroll = playListScroll;
                    p.title = title;
                    p.album = string.Empty;
                    p.artist = string.Empty;
                    p.license = "license : " + license;
                    p.genre = string.Empty;
                    p.duration = string.Empty;
                    p.id = id;
                    p.MF = p;
                }
                catch
                {
                    break;
                }

                m_VerticalRView.testList.Add(p);

            }

            m_VerticalRView.isThumbnail = true;
            m_VerticalRView.MakeMusicFileList(0, true);

        }

    }

    /// <summary>
    /// Truncates the all-music list and writes its header. The caller then writes six-line records
    /// and must call AllMusicFileListClose, or the buffered lines are not flushed.
    /// </summary>
    void AllMusicFileListOpen()
    {
        string AllMusic_Name = Application.persistentDataPath + "/MS3D_AllMusicList.MS3";
        string VerAppleEdit = "Ver 1.0.1";

        m_AllMusicFileListStream = new FileStream(AllMusic_Name, FileMode.Create, FileAccess.Write);
        m_AllMusicFilewriter = new StreamWriter(m_AllMusicFileListStream, Encoding.Unicode);
        m_AllMusicFilewriter.WriteLine("MS3D All Music List");
        m_AllMusicFilewriter.WriteLine(VerAppleEdit);

    }

    /// <summary>
    /// Counterpart for the directory list. The scan and the search write it only once the merged
    /// list is final.
    /// </summary>
    void MusicDirListOpen()
    {
        string MusicDirList_Name = Application.persistentDataPath + "/MS3D_MusicDirList.MS3";
        string VerAppleEdit = "Ver 1.0.1";

        m_MusicDirListStream = new FileStream(MusicDirList_Name, FileMode.Create, FileAccess.Write);
        m_MusicDirwriter = new StreamWriter(m_MusicDirListStream, Encoding.Unicode);
        m_MusicDirwriter.WriteLine("MS3D Music Directory List");
        m_MusicDirwriter.WriteLine(VerAppleEdit);

    }

    void AllMusicFileListClose()
    {

        m_AllMusicFilewriter.Close();
        m_AllMusicFileListStream.Close();

    }

    void MusicDirListClose()
    {
        m_MusicDirwriter.Close();
        m_MusicDirListStream.Close();

    }


    /// <summary>
    /// Starts four directory levels above the persistent data path. For a path like "/x/a/b/c/d"
    /// that is "/x", the same place showMusicDirs labels as the root. If it does not exist, the
    /// process working directory is used.
    /// </summary>
    void SetStartingDirectory()
    {
        dir = Application.persistentDataPath + "/../../../..";
        if (!Directory.Exists(dir))
        {
            dir = Directory.GetCurrentDirectory();
        }
    }

    public enum OPENSAVE
    {
        OPEN, SAVE
    };

    /// <summary>
    /// Sets up the file box. For example, ext "wav|mp3" gives extensions [".wav", ".mp3"],
    /// placeholder "*.wav;*.mp3" and filter "^.*\.wav$|^.*\.mp3$". A null or empty ext leaves
    /// filter as it was.
    /// </summary>
    public void setup(OPENSAVE os, string ext)
    {
        extensions.Clear();
        if (ext != null && ext != string.Empty)
        {
            string[] extarr = ext.Split('|');
            for (int i = 0; i < extarr.Length; i++)
            {
                extensions.Add("." + extarr[i]);
            }
        }

        openSave = os;
        if (openSaveButton != null)
        {
            if (openSave == OPENSAVE.SAVE)
            {

                openSaveButton.transform.FindChild("Text").GetComponent<Text>().text = "Save";
            }
            if (openSave == OPENSAVE.OPEN)
            {

                openSaveButton.transform.FindChild("Text").GetComponent<Text>().text = "Open";
            }
        }
        placeholder.text = string.Empty;
        if (extensions.Count > 0)
        {
            string ext_placeholder = string.Empty;
            for (int i = 0; i < extensions.Count; i++)
            {
                ext_placeholder += "*" + extensions[i];
                if (i < extensions.Count - 1)
                {
                    ext_placeholder += ";";
                }
            }
            placeholder.text = ext_placeholder;
            filter = WildCardToRegex(ext_placeholder);
        }


        // The argument passed here is not read by Show.
        Show(true);
    }

    /// <summary>
    /// Clears the typed text and destroys every row under fileListPanel. Destroy takes effect at
    /// the end of the frame, so the old rows still exist until then.
    /// </summary>
    public void Show(bool show)
    {
        fileInput.text = string.Empty;
        if (dir == string.Empty)
        {
            SetStartingDirectory();
        }

        foreach (Transform child in fileListPanel.transform)
        {
            Destroy(child.gameObject);
        }

        this.gameObject.SetActive(true);
    }

    /// <summary>
    /// Turns a ";"-separated wildcard list into one anchored regex. Escape protects dots, then ";"
    /// becomes "$|^", "*" becomes ".*" and "?" becomes ".". For example, "*.wav;a?.mp3" gives
    /// "^.*\.wav$|^a.\.mp3$".
    /// </summary>
    public static string WildCardToRegex(string pattern)
    {
        return "^" + Regex.Escape(pattern).Replace(";", "$|^").Replace("\\*", ".*").Replace("\\?", ".") + "$";
    }

    /// <summary>
    /// Handles Enter in the file box. In order: read a wildcard, strip one trailing slash, enter
    /// the folder if the text names a subfolder, otherwise confirm through Yes when there was no
    /// wildcard, and re-list when the filter changed.
    /// </summary>
    public void EndEdit()
    {
        // This replaces any extension filter that setup built. Text without "*" or "?" clears the
        // filter entirely.
        checkWildCard();
        if (fileInput.text.Length > 0)
        {
            // Strips one trailing separator, so "Music/" and "Music\" both name the subfolder
            // "Music".
            if (fileInput.text[fileInput.text.Length - 1] == '/' || fileInput.text[fileInput.text.Length - 1] == '\\')
            {
                fileInput.text = fileInput.text.Substring(0, fileInput.text.Length - 1);
            }
        }

        if (fileInput.text != string.Empty && Directory.Exists(dir + SLASH + fileInput.text))
        {
            dir = dir + SLASH + fileInput.text;
            fileInput.text = string.Empty;
            showFiles(dir);
            return;
        }

        if (filter == string.Empty)
        {
            Yes();
        }
        if (filter != lastfilter)
        {
            showFiles(dir);
        }
        lastfilter = filter;
    }

    void checkWildCard()
    {
        if (fileInput.text.Contains("?") || fileInput.text.Contains("*"))
        {
            filter = WildCardToRegex(fileInput.text);
        }
        else
        {
            filter = string.Empty;
        }
    }

    void search_AudioFiles()
    {
        StartCoroutine(search_AudioFiles_Co());
    }

    /// <summary>
    /// Runs the plug-in's background file search with the same status protocol as the chart fetch.
    /// It animates the overlay while waiting, then copies the results into the file view and into
    /// both list files. Finally it rebuilds whichever view the last category button chose.
    /// </summary>
    IEnumerator search_AudioFiles_Co()
    {
        int status;
        status = m_plugInAudio.searchAF_get_thread_status();
        if (status == -1)
        {
            m_plugInAudio.searchAF_clear_thread_status();
            status = 0;
        }

        Debug.Log(" Unity : DPM status --> " + status);
        if (status == 0 || status == 3)
        {

            messageObject.SetActive(true);
            Debug.Log("DAF --> AFF 01 ");

            m_plugInAudio.search_AudioFile();

            Debug.Log("DAF --> AFF 02 ");


            // Frame index 0 to 5, advanced once per 0.1 s poll, so the star moves right and back.
            int count = 0;
            while (true)
            {
                if (count == 0)
                {
                    setMessage("Searching *---");
                }
                if (count == 1)
                {
                    setMessage("Searching -*--");
                }
                if (count == 2)
                {
                    setMessage("Searching --*-");
                }
                if (count == 3)
                {
                    setMessage("Searching ---*");
                }
                if (count == 4)
                {
                    setMessage("Searching --*-");
                }
                if (count == 5)
                {
                    setMessage("Searching -*--");
                }
                yield return new WaitForSeconds(0.1f);

                status = m_plugInAudio.searchAF_get_thread_status();
                if (status == -1)
                {
                    break;
                }

                if (status == 3)
                {
                    break;
                }
                count += 1;
                if (count > 5)
                {
                    count = 0;
                }
            }

            messageObject.SetActive(false);

            // A failed search leaves the saved lists as they were.
            if (status == -1)
            {
                yield break;
            }

            // Both list files are opened once the search has succeeded, because every result is
            // written as it is read back.
            AllMusicFileListOpen();
            MusicDirListOpen();
            music_dir_list.Clear();

            // Result fields come from get_AF_index(i, k): k = 0 path, 1 title, 2 album, 3 artist,
            // 4 genre, 5 duration.
            int size = m_plugInAudio.get_AF_size();
            Debug.Log("DAF --> AFF 03 " + size);
            for (int i = 0; i < size; i++)
            {
                string path = m_plugInAudio.get_AF_index(i, 0);
                string dirCur = Path.GetDirectoryName(path);
                string fileName = Path.GetFileName(path);


                string title = "none";
                string album = "none";
                string artist = "none";
                string genre = "none";
                string duration = "0";


                Debug.Log("DAF --> path : " + path);
                Debug.Log("DAF --> dirCur : " + dirCur);
                // A skipped file is neither shown nor written. After searchingAllMusicFiles, only
                // names ending in .wav or .mp3 pass.
                if (filter != string.Empty && !Regex.IsMatch(fileName, filter, RegexOptions.IgnoreCase))
                {
                    continue;
                }

                VerticalScrollView.MusicFile p = new VerticalScrollView.MusicFile();
                p.Text = fileName;
                p.Directory = path;
                bool isAddList = false;

                for (int j = 0; j < m_VerticalSViewPlayList.testList.Count; j++)
                {
                    if (m_VerticalSViewPlayList.testList[j].dir == p.Directory)
                    {
                        isAddList = true;
                        break;
                    }
                }
                if (isAddList)
                {
                    p.ListAdd = "List>>";
                }
                else
                {
                    p.ListAdd = "Add";
                }

                if (m_plugInAudio != null)
                {
                    title = m_plugInAudio.get_AF_index(i, 1);
                    album = m_plugInAudio.get_AF_index(i, 2);
                    artist = m_plugInAudio.get_AF_index(i, 3);
                    genre = m_plugInAudio.get_AF_index(i, 4);
                    duration = m_plugInAudio.get_AF_index(i, 5);
                }
                p.FileFindObj = this.gameObject;
                p.m_AudioPlayerObj = m_AudioPlayerObj;
                p.titleObject = messageObject;
                p.messageObject = messageObject;
                p.playListScroll = playListScroll;
                p.title = title;
                p.album = album;
                p.artist = artist;
                p.genre = genre;
                p.duration = duration;
                p.MF = p;

                m_VerticalSView.testList.Add(p);

                // Written in the same six-line order that AllMusicFileListPreSearch and the
                // sub-category readers expect.
                m_AllMusicFilewriter.WriteLine(p.Directory);
                m_AllMusicFilewriter.WriteLine(title);
                m_AllMusicFilewriter.WriteLine(album);
                m_AllMusicFilewriter.WriteLine(artist);
                m_AllMusicFilewriter.WriteLine(genre);
                m_AllMusicFilewriter.WriteLine(duration);

                Debug.Log("Matching " + dirCur);

                // Becomes true when some listed directory equals dirCur or contains it, so dirCur
                // itself is not added.
                bool exist_path = false;
                // music_dir_list 갱신
                for (int j = 0; j < music_dir_list.Count;)
                {
                    // Directories are merged by containment of whole path parts, so nested paths
                    // collapse to the shorter one. For example, with "/sdcard/Music/A" already
                    // listed, a new "/sdcard/Music" removes it and is added itself, while
                    // "/sdcard/Music/AB" is a folder of its own. The index only advances when
                    // nothing was removed at j.
                    if ((dirCur + SLASH).Contains(music_dir_list[j] + SLASH) || (music_dir_list[j] + SLASH).Contains(dirCur + SLASH))
                    {
                        if (music_dir_list[j].Length > dirCur.Length)
                        {
                            music_dir_list.RemoveAt(j);
                        }
                        else
                        {
                            exist_path = true;
                            j++;
                        }
                    }
                    else
                    {
                        j++;
                    }
                }

                if (!exist_path)
                {
                    music_dir_list.Add(dirCur);
                }
            }

            // Make File List in the MusicFileList
            m_VerticalSView.MakeMusicFileList(1, false);

            // Closed only after the loop, because every record above was written through this open
            // writer.
            AllMusicFileListClose();

            for (int i = 0; i < music_dir_list.Count; i++)
            {
                m_MusicDirwriter.WriteLine(music_dir_list[i]);
            }
            MusicDirListClose();

            // The view is rebuilt from the saved button mode. For mode 0 AllMusicFilesButton now
            // finds the list file just written, so it reads that file and does not search again.
            if (m_SubCategoryModeSave == 0)
            {
                AllMusicFilesButton();
            }
            if (m_SubCategoryModeSave == 1)
            {
                AlbumsMusicFileButton();
            }
            if (m_SubCategoryModeSave == 2)
            {
                ArtistMusicFileButton();
            }
            if (m_SubCategoryModeSave == 3)
            {
                GenreMusicFileButton();
            }
            if (m_SubCategoryModeSave == 4)
            {
                FolderButton();
            }
            if (m_SubCategoryModeSave == 5)
            {
                RecentMusicFileButton();
            }
            if (m_SubCategoryModeSave == 6)
            {
                FavoriteMusicFileButton();
            }
        }
    }

    /// <summary>
    /// Lists the audio files of one directory into the file view and, during a scan, into the
    /// all-music list. It merges the directory into music_dir_list, pops the queue head and queues
    /// the subdirectories. The working directory is changed while it runs and restored at the end.
    /// </summary>
    void showFiles(string dirCur)
    {
        Debug.Log("Matching " + filter + ":" + dirCur);
        bool exist_mp3 = false;

        string path0 = Directory.GetCurrentDirectory();
        // Setting and reading back the working directory turns dirCur into an absolute path with
        // ".." parts resolved. Stored paths and merge comparisons depend on this form.
        Directory.SetCurrentDirectory(dirCur);
        dirCur = Directory.GetCurrentDirectory();

        string[] dirs = Directory.GetFiles(dirCur);
        for (int i = 0; i < dirs.Length; ++i)
        {
            string fileName = Path.GetFileName(dirs[i]);
            string dirCur_temp = dirCur;

            string title = "none";
            string album = "none";
            string artist = "none";
            string genre = "none";
            string duration = "0";
            if (filter != string.Empty && !Regex.IsMatch(fileName, filter, RegexOptions.IgnoreCase))
            {
                continue;
            }

            VerticalScrollView.MusicFile p = new VerticalScrollView.MusicFile();
            p.Text = fileName;
            p.Directory = dirCur_temp + SLASH + fileName;
            bool isAddList = false;
            for (int j = 0; j < m_VerticalSViewPlayList.testList.Count; j++)
            {
                if (m_VerticalSViewPlayList.testList[j].dir == p.Directory)
                {
                    isAddList = true;
                    break;
                }
            }
            if (isAddList)
            {
                p.ListAdd = "List>>";
            }
            else
            {
                p.ListAdd = "Add";
            }

            // Get_AlbumInfo must come first: the getters that follow read the tags it loaded for
            // p.Directory.
            if (m_plugInAudio != null)
            {
                m_plugInAudio.Get_AlbumInfo(p.Directory);

                title = m_plugInAudio.Get_title();
                album = m_plugInAudio.Get_album();
                artist = m_plugInAudio.Get_artist();
                genre = m_plugInAudio.Get_genre();
                duration = m_plugInAudio.Get_duration();
            }
            p.FileFindObj = this.gameObject;
            p.m_AudioPlayerObj = m_AudioPlayerObj;
            p.titleObject = messageObject;
            p.messageObject = messageObject;
            p.playListScroll = playListScroll;
            p.title = title;
            p.album = album;
            p.artist = artist;
            p.genre = genre;
            p.duration = duration;
            p.MF = p;

            m_VerticalSView.testList.Add(p);
            exist_mp3 = true;

            // Only a running folder scan has the music list open to write into; the file box
            // lists a folder without it.
            if (SearchingStart)
            {
                m_AllMusicFilewriter.WriteLine(p.Directory);
                m_AllMusicFilewriter.WriteLine(title);
                m_AllMusicFilewriter.WriteLine(album);
                m_AllMusicFilewriter.WriteLine(artist);
                m_AllMusicFilewriter.WriteLine(genre);
                m_AllMusicFilewriter.WriteLine(duration);
            }

        }

        // The directory is recorded only if at least one file passed the filter.
        if (exist_mp3)
        {
            Debug.Log("Matching " + dirCur);
            bool exist_path = false;
            // music_dir_list 갱신
            for (int k = 0; k < music_dir_list.Count; k++)
            {
                // Containment is tested with a trailing slash, so "/s/Music" and "/s/MusicX" do
                // not match. When a listed entry is the longer path, it is replaced by the parent
                // of dirCur. For example, listed "/s/Music/A" with dirCur "/s/Music" becomes "/s".
                // The loop does not break, so several entries can change.
                if ((dirCur + SLASH).Contains(music_dir_list[k] + SLASH) || (music_dir_list[k] + SLASH).Contains(dirCur + SLASH))
                {
                    if (music_dir_list[k].Length > dirCur.Length)
                    {
                        music_dir_list[k] = Path.GetDirectoryName(dirCur);
                    }
                    exist_path = true;
                }
            }
            if (!exist_path)
            {
                music_dir_list.Add(dirCur);
            }
        }


        // On the first entry dir never went into the queue. Later, index 0 is the directory just
        // listed.
        if (!firstEnter)
        {
            dir_list.RemoveAt(0);
        }
        // The overlay shows which directory the walk has reached.
        setMessage("Searching Musicfiles : " + dirCur + SLASH);
        string[] dirs2 = Directory.GetDirectories(dirCur);
        for (int i = 0; i < dirs2.Length; ++i)
        {
            int j = i;
            dirCur = dirs2[j];
            Debug.Log(dirCur);
            // 안드로이드용 기본 스킵 디렉토리
            if (dirCur.Contains("Android/data") || dirCur.Contains("Android/media") || dirCur.Contains("Android/obb") || dirCur.Contains("tencent/MicroMsg") )
                continue;

            // Subdirectories pass the skip test by substring, so any path containing
            // "Android/data", such as ".../Android/database", is skipped too. The rest go to the
            // tail of the queue.
            dir_list.Add(dirCur);
        }
        Directory.SetCurrentDirectory(path0);

    }

    /// <summary>
    /// Builds the folder view: row 0 is the storage root and then one "Dir" row per entry of
    /// music_dir_list, named by its last path part. ShowSubMusicFiles opens a row's folder in mode
    /// 4.
    /// </summary>
    void showMusicDirs()
    {
        m_VerticalSView.Init_VerticalScrollView();

        // One extra pass because row 0 is the root. Entry i - 1 of the list fills row i.
        for (int i = 0; i < music_dir_list.Count + 1; ++i)
        {

            VerticalScrollView.MusicFile p = new VerticalScrollView.MusicFile();
            if (i == 0)
            {
                p.Text = "Root (sdcard)";
                p.Directory = Application.persistentDataPath + "/../../../..";
            }
            else
            {
                p.Text = Path.GetFileName(music_dir_list[i - 1]);
                p.Directory = music_dir_list[i - 1];
            }
            p.ListAdd = "Dir";
            p.FileFindObj = this.gameObject;
            p.m_AudioPlayerObj = m_AudioPlayerObj;
            p.titleObject = messageObject;
            p.messageObject = messageObject;
            p.playListScroll = playListScroll;
            p.title = string.Empty;
            p.album = string.Empty;
            p.artist = string.Empty;
            p.genre = string.Empty;
            p.duration = "0";
            p.MF = p;

            m_VerticalSView.testList.Add(p);

        }

        m_VerticalSView.MakeMusicFileList(0, false);
    }

    /// <summary>
    /// Lists recent files that pass the filter. Tags are read live through the plug-in for each
    /// file, not taken from the all-music list.
    /// </summary>
    void showRecentMusicFile()
    {
        m_VerticalSView.Init_VerticalScrollView();
        for (int i = 0; i < recent_music_list.Count; ++i)
        {
            string fileName = Path.GetFileName(recent_music_list[i]);

            string title = "none";
            string album = "none";
            string artist = "none";
            string genre = "none";
            string duration = "0";
            if (filter != string.Empty && !Regex.IsMatch(fileName, filter, RegexOptions.IgnoreCase))
            {
                continue;
            }

            VerticalScrollView.MusicFile p = new VerticalScrollView.MusicFile();
            p.Text = fileName;
            p.Directory = recent_music_list[i];
            bool isAddList = false;
            for (int j = 0; j < m_VerticalSViewPlayList.testList.Count; j++)
            {
                if (m_VerticalSViewPlayList.testList[j].dir == p.Directory)
                {
                    isAddList = true;
                    break;
                }
            }
            if (isAddList)
            {
                p.ListAdd = "List>>";
            }
            else
            {
                p.ListAdd = "Add";
            }

            if (m_plugInAudio != null)
            {
                m_plugInAudio.Get_AlbumInfo(p.Directory);

                title = m_plugInAudio.Get_title();
                album = m_plugInAudio.Get_album();
                artist = m_plugInAudio.Get_artist();
                genre = m_plugInAudio.Get_genre();
                duration = m_plugInAudio.Get_duration();
            }
            p.FileFindObj = this.gameObject;
            p.m_AudioPlayerObj = m_AudioPlayerObj;
            p.titleObject = messageObject;
            p.messageObject = messageObject;
            p.playListScroll = playListScroll;
            p.title = title;
            p.album = album;
            p.artist = artist;
            p.genre = genre;
            p.duration = duration;
            p.MF = p;

            m_VerticalSView.testList.Add(p);
        }

        m_VerticalSView.MakeMusicFileList(0, false);
    }


    /// <summary>
    /// Same build as showRecentMusicFile, from the favorites list.
    /// </summary>
    void showFavoriteMusicFile()
    {
        m_VerticalSView.Init_VerticalScrollView();
        Debug.Log("Unity : showFavoriteMusicFile : " + favorite_music_list.Count);
        for (int i = 0; i < favorite_music_list.Count; ++i)
        {
            string fileName = Path.GetFileName(favorite_music_list[i]);

            string title = "none";
            string album = "none";
            string artist = "none";
            string genre = "none";
            string duration = "0";
            if (filter != string.Empty && !Regex.IsMatch(fileName, filter, RegexOptions.IgnoreCase))
            {
                continue;
            }

            VerticalScrollView.MusicFile p = new VerticalScrollView.MusicFile();
            p.Text = fileName;
            p.Directory = favorite_music_list[i];
            bool isAddList = false;
            for (int j = 0; j < m_VerticalSViewPlayList.testList.Count; j++)
            {
                if (m_VerticalSViewPlayList.testList[j].dir == p.Directory)
                {
                    isAddList = true;
                    break;
                }
            }
            if (isAddList)
            {
                p.ListAdd = "List>>";
            }
            else
            {
                p.ListAdd = "Add";
            }

            if (m_plugInAudio != null)
            {
                m_plugInAudio.Get_AlbumInfo(p.Directory);

                title = m_plugInAudio.Get_title();
                album = m_plugInAudio.Get_album();
                artist = m_plugInAudio.Get_artist();
                genre = m_plugInAudio.Get_genre();
                duration = m_plugInAudio.Get_duration();
            }
            p.FileFindObj = this.gameObject;
            p.m_AudioPlayerObj = m_AudioPlayerObj;
            p.titleObject = messageObject;
            p.messageObject = messageObject;
            p.playListScroll = playListScroll;
            p.title = title;
            p.album = album;
            p.artist = artist;
            p.genre = genre;
            p.duration = duration;
            p.MF = p;

            Debug.Log("Unity : showFavoriteMusicFile " + i);
            m_VerticalSView.testList.Add(p);

        }
        Debug.Log("Unity : showFavoriteMusicFile end");
        m_VerticalSView.MakeMusicFileList(0, false);
    }

    /// <summary>
    /// Rebuilds the favorites radio view. It clears the plug-in's chart list, then fetches each
    /// favorite by id so the view shows current title, artwork and license.
    /// </summary>
    void showFavoriteURLMusicFile()
    {
        m_VerticalRView.Init_VerticalScrollView();

        m_plugInAudio.sc_clear_chartlist();
        Debug.Log("Unity : showFavoriteURLMusicFile : " + favorite_url_music_list.Count);
        for (int i = 0; i < favorite_url_music_list.Count; ++i)
        {
            string artwork_url = string.Empty;
            string id = "none";
            string title = "none";
            string license = string.Empty;

            int temp;
            // Entries shorter than three characters keep the id "none". For example, "ab12345"
            // gives the id "12345".
            int temp_size = favorite_url_music_list[i].Length;
            Debug.Log("Unity : showFavoriteURLMusicFile 01" + temp_size);
            // 주소 오류 시 [0] 읽기 예외발생 처리.
            if (temp_size > 2)
            {
                // ID
                id = favorite_url_music_list[i].Substring(2, temp_size - 2);
            }
            Debug.Log("Unity : showFavoriteURLMusicFile 02");
            VerticalScrollView.MusicFile p = new VerticalScrollView.MusicFile();
            if (m_plugInAudio != null)
            {
                
                temp = m_plugInAudio.soundcloud_get_track(id);
                // A negative result skips the entry. Otherwise the details are read at the chart
                // index that the fetch returned.
                if (temp >= 0)
                {
                    artwork_url = m_plugInAudio.sc_get_chartlist_artwork_url(temp);
                    Debug.Log(" Unity : DPM --> artwork" + artwork_url);
                    title = m_plugInAudio.sc_get_chartlist_title(temp);
                    Debug.Log(" Unity : DPM --> title " + title);
                    license = m_plugInAudio.sc_get_chartlist_license(temp);
                }
                else
                {
                    continue;
                }
            }

            p.Text = title;
            p.Directory = artwork_url;
            p.ListAdd = "SCloud";
            p.selected = false;

            p.FileFindObj = this.gameObject;
            p.m_AudioPlayerObj = m_AudioPlayerObj;
            p.titleObject = messageObject;
            p.messageObject = messageObject;
            p.playListScroll = playListScroll;
            // title
            p.title = title;
            // album
            p.album = string.Empty; 
            p.artist = string.Empty; 
            // license 
            p.license = "license : " + license; 
            p.genre = string.Empty;
            p.duration = string.Empty;
            p.id = id;
            p.MF = p;


            Debug.Log("Unity : showFavoriteURLMusicFile : " + i);
            m_VerticalRView.testList.Add(p);

        }
        Debug.Log("Unity : showFavoriteURLMusicFile end ");
        m_VerticalRView.MakeMusicFileList(0,true);
    }

    /// <summary>
    /// Lists one folder in the file view: an optional "../" row, then subfolders whose names do not
    /// start with '.', then the files that pass the filter. Setting mode 0 marks this as a
    /// drill-down, while m_SubCategoryModeSave keeps 4.
    /// </summary>
    void showDirFiles(string dirCur, bool isUP)
    {
        m_SubCategoryMode = 0;

        m_VerticalSView.Init_VerticalScrollView();

        if (isUP)
        {
            Debug.Log("Unity : FolderGoDirectory : 3");
            VerticalScrollView.MusicFile p = new VerticalScrollView.MusicFile();

            p.Text = "../";
            p.Directory = string.Empty;
            p.ListAdd = "Up";
            p.FileFindObj = this.gameObject;
            p.m_AudioPlayerObj = m_AudioPlayerObj;
            p.titleObject = messageObject;
            p.messageObject = messageObject;
            p.playListScroll = playListScroll;
            p.title = string.Empty;
            p.album = string.Empty;
            p.artist = string.Empty;
            p.genre = string.Empty;
            p.duration = "0";
            p.MF = p;

            m_VerticalSView.testList.Add(p);
        }

        string[] dirs = Directory.GetDirectories(dirCur);

        for (int i = 0; i < dirs.Length; ++i)
        {
            char[] f = (Path.GetFileName(dirs[i])).ToCharArray();
            // Folders whose names start with a dot are left out of the list.
            if (f[0] == '.')
                continue;

            VerticalScrollView.MusicFile p = new VerticalScrollView.MusicFile();
            p.Text = Path.GetFileName(dirs[i]);
            p.Directory = dirs[i];
            p.ListAdd = "Dir";
            p.FileFindObj = this.gameObject;
            p.m_AudioPlayerObj = m_AudioPlayerObj;
            p.titleObject = messageObject;
            p.messageObject = messageObject;
            p.playListScroll = playListScroll;
            p.title = string.Empty;
            p.album = string.Empty;
            p.artist = string.Empty;
            p.genre = string.Empty;
            p.duration = "0";
            p.MF = p;

            m_VerticalSView.testList.Add(p);
        }
        string[] dirs2 = Directory.GetFiles(dirCur);

        for (int i = 0; i < dirs2.Length; ++i)
        {
            string fileName = Path.GetFileName(dirs2[i]);
            string dirCur_temp = dirCur;

            string title = "none";
            string album = "none";
            string artist = "none";
            string genre = "none";
            string duration = "0";
            if (filter != string.Empty && !Regex.IsMatch(fileName, filter, RegexOptions.IgnoreCase))
            {
                continue;
            }

            VerticalScrollView.MusicFile p = new VerticalScrollView.MusicFile();
            p.Text = fileName;
            p.Directory = dirCur_temp + SLASH + fileName;
            bool isAddList = false;
            for (int j = 0; j < m_VerticalSViewPlayList.testList.Count; j++)
            {
                if (m_VerticalSViewPlayList.testList[j].dir == p.Directory)
                {
                    isAddList = true;
                    break;
                }
            }
            if (isAddList)
            {
                p.ListAdd = "List>>";
            }
            else
            {
                p.ListAdd = "Add";
            }

            if (m_plugInAudio != null)
            {
                m_plugInAudio.Get_AlbumInfo(p.Directory);
                title = m_plugInAudio.Get_title();
                album = m_plugInAudio.Get_album();
                artist = m_plugInAudio.Get_artist();
                genre = m_plugInAudio.Get_genre();
                duration = m_plugInAudio.Get_duration();
            }
            p.FileFindObj = this.gameObject;
            p.m_AudioPlayerObj = m_AudioPlayerObj;
            p.titleObject = messageObject;
            p.messageObject = messageObject;
            p.playListScroll = playListScroll;
            p.title = title;
            p.album = album;
            p.artist = artist;
            p.genre = genre;
            p.duration = duration;
            p.MF = p;

            m_VerticalSView.testList.Add(p);


        }

        m_VerticalSView.MakeMusicFileList(0, false);

    }

    /// <summary>
    /// Replaces the playlist view with the .PLT files in the persistent data path, as "musiclist"
    /// rows that carry the file name only. The match is case-insensitive, so "a.plt" is listed too.
    /// </summary>
    void showPlaylistFile()
    {
        string dirCur = Application.persistentDataPath;
        string filterT = WildCardToRegex("*.PLT");

        m_VerticalSViewPlayList.Init_VerticalScrollView();

        // IDs restart at 1 for the file rows, just as they do when a playlist is loaded.
        ClipsCount = 0;

        string[] dirs2 = Directory.GetFiles(dirCur);
        for (int i = 0; i < dirs2.Length; ++i)
        {
            string fileName = Path.GetFileName(dirs2[i]);
            string dirCur_temp = dirCur;

            if (filterT != string.Empty && !Regex.IsMatch(fileName, filterT, RegexOptions.IgnoreCase))
            {
                continue;
            }

            ClipsCount++;

            VerticalScrollViewPlayList.MusicPlayList p = new VerticalScrollViewPlayList.MusicPlayList();
            p.ID = ClipsCount;
            p.dir = fileName;
            p.attribute = "musiclist";
            p.duration = "0";


            m_VerticalSViewPlayList.testList.Add(p);


        }
        m_VerticalSViewPlayList.MakeMusicPlayListList();

    }

    /// <summary>
    /// Other components change the running ID through these accessors when they edit the playlist.
    /// </summary>
    public void IncClipsCount()
    {
        ClipsCount++;
    }
    public int GetClipsCount()
    {
        return ClipsCount;
    }

    public void SetClipsCount(int c)
    {
        ClipsCount = c;
    }

    /// <summary>
    /// Starts a full search: the folder goes back to the default, setup limits results to .wav and
    /// .mp3 and shows this object, and the file view is cleared. The plug-in search then fills
    /// everything.
    /// </summary>
    public void searchingAllMusicFiles()
    {
        SetStartingDirectory();
        setup(OPENSAVE.OPEN, "wav|mp3");

        m_VerticalSView.Init_VerticalScrollView();

        search_AudioFiles();
        recursivecall_count = 0;
    }

    /// <summary>
    /// Uses the saved list when it exists and searches otherwise. The search runs until its first
    /// yield inside StartCoroutine, so the mode set on the last line is 0 before it finishes. When
    /// it finishes, it calls this method again, and the file then exists.
    /// </summary>
    public void AllMusicFilesButton()
    {
        string AllMusic_Name = Application.persistentDataPath + "/MS3D_AllMusicList.MS3";
        if( m_bottomButton != null )
        {
            m_bottomButton.ResetListMode();
        }

        if (File.Exists(AllMusic_Name))
        {
            m_VerticalSView.Init_VerticalScrollView();
            AllMusicFileListPreSearch(false);
        }
        else
        {
            searchingAllMusicFiles();
        }
        m_SubCategoryModeSave = m_SubCategoryMode = 0;
    }

    /// <summary>
    /// Same as AllMusicFilesButton, but rows show tag titles instead of file names.
    /// </summary>
    public void TitleMusicFileButton()
    {
        string AllMusic_Name = Application.persistentDataPath + "/MS3D_AllMusicList.MS3";
        if (m_bottomButton != null)
        {
            m_bottomButton.ResetListMode();
        }

        if (File.Exists(AllMusic_Name))
        {
            m_VerticalSView.Init_VerticalScrollView();
            AllMusicFileListPreSearch(true);
        }
        else
        {
            searchingAllMusicFiles();
        }
        m_SubCategoryModeSave = m_SubCategoryMode = 0;
    }


    public void AlbumsMusicFileButton()
    {
        if (m_bottomButton != null)
        {
            m_bottomButton.ResetListMode();
        }
        // The mode must be set before SubCategoryMusicFile, which picks the album, artist or genre
        // field from m_SubCategoryMode.
        m_SubCategoryModeSave = m_SubCategoryMode = 1;
        SubCategoryMusicFile();
    }

    public void ArtistMusicFileButton()
    {
        if (m_bottomButton != null)
        {
            m_bottomButton.ResetListMode();
        }
        m_SubCategoryModeSave = m_SubCategoryMode = 2;
        SubCategoryMusicFile();
    }

    public void GenreMusicFileButton()
    {
        if (m_bottomButton != null)
        {
            m_bottomButton.ResetListMode();
        }
        m_SubCategoryModeSave = m_SubCategoryMode = 3;
        SubCategoryMusicFile();
    }

    /// <summary>
    /// Sets a fixed eight-extension filter used in folder view, reloads the saved directory list so
    /// that entries are normalized, and shows it.
    /// </summary>
    public void FolderButton()
    {
        if (m_bottomButton != null)
        {
            m_bottomButton.ResetListMode();
        }
        m_SubCategoryModeSave = m_SubCategoryMode = 4;

        filter = WildCardToRegex("*.wav;*.mp3;*.aac;*.m4a;*.wma;*.ogg;*.mp4;*.flac");
        MusicDirListPreSearch();
        showMusicDirs();
    }

    public void RecentMusicFileButton()
    {
        if (m_bottomButton != null)
        {
            m_bottomButton.ResetListMode();
        }
        m_SubCategoryModeSave = m_SubCategoryMode = 5;
        showRecentMusicFile();
    }

    public void FavoriteMusicFileButton()
    {
        if (m_bottomButton != null)
        {
            m_bottomButton.ResetListMode();
        }
        m_SubCategoryModeSave = m_SubCategoryMode = 6;
        showFavoriteMusicFile();
    }

    /// <summary>
    /// Does not change m_URLSubCategoryMode. AllSoundCloudSearch_Co mode 3 calls this and sets it
    /// to 3.
    /// </summary>
    public void FavoriteURLMusicFileButton()
    {
        showFavoriteURLMusicFile();
    }

    /// <summary>
    /// Widens the input from its current x scale by 0.1 every 0.005 s, clamped to 1, then focuses
    /// it. Eleven passes allow for sums such as ten steps of 0.1 ending just under 1.0; the next
    /// step clamps to 1.
    /// </summary>
    IEnumerator Enable_FileFindInput(GameObject inputObj)
    {
        for (int i = 0; i <= 10; i++)
        {
            yield return new WaitForSeconds(0.005f);
            Vector3 s = inputObj.GetComponent<RectTransform>().localScale;
            s.x += 0.1f;
            if (s.x > 1.0f)
            {
                s.x = 1.0f;
            }
            inputObj.GetComponent<RectTransform>().localScale = s;
            if (s.x >= 1.0f)
            {
                break;
            }

        }

        inputObj.GetComponent<InputField>().ActivateInputField();
        inputObj.GetComponent<InputField>().Select();

    }

    public void MusicFileFindButton()
    {
        if (m_MusicFileInput != null)
        {
            StartCoroutine(Enable_FileFindInput(m_MusicFileInput));
        }

    }

    public void MusicPlaylistFindButton()
    {
        if (m_MusicPlaylistInput != null)
        {
            StartCoroutine(Enable_FileFindInput(m_MusicPlaylistInput));
        }

    }

    /// <summary>
    /// Maps a button index to hours and minutes: index 0 to 4 gives 10 to 50 minutes, 5 gives 1 h,
    /// 6 gives 1 h 30 m, and so on up to 12 at 4 h 30 m. -1 turns the timer off. Any other index
    /// changes nothing but still hides the selector.
    /// </summary>
    public void SetSleepTimeButton(int mode)
    {
        int[] sleep_time_type = { 0, 0, 0, 0, 0, 1, 1, 2, 2, 3, 3, 4, 4 };
        int[] sleep_time = { 10, 20, 30, 40, 50, 0, 30, 0, 30, 0, 30, 0, 30 };
        if (mode == -1)
        {
            m_plugInAudio.set_sleep_time(0, 0, false);
            if (SleepTime_Text != null)
            {
                SleepTime_Text.text = "Sleep Time";
            }
            SleepTimeBox_Text.text = "remained time : ";
            // StopCoroutine with a string only stops coroutines started with the same string,
            // which is why sleepTimeShow is always started by name.
            StopCoroutine("sleepTimeShow");

        }
        else if (mode >= 0 && mode < 13)
        {
            m_plugInAudio.set_sleep_time(sleep_time_type[mode], sleep_time[mode], true);
            if (SleepTime_Text != null)
            {
                SleepTime_Text.text = sleep_time_type[mode] + " h " + sleep_time[mode] + " m ";
            }

            StopCoroutine("sleepTimeShow");
            StartCoroutine("sleepTimeShow");
        }

        if (SleepTime_Sel_Obj != null)
        {
            SleepTime_Sel_Obj.SetActive(false);
        }
    }

    /// <summary>
    /// Every second, formats the plug-in's remaining milliseconds as hours, minutes and seconds.
    /// For example, 5025000 ms gives 5025 s, shown as 1 h 23 m 45 s. It restarts itself by name, so
    /// one StopCoroutine("sleepTimeShow") ends the chain.
    /// </summary>
    IEnumerator sleepTimeShow()
    {
        yield return new WaitForSeconds(1.0f);

        long sleep_time_millis = m_plugInAudio.get_sleep_time();
        int sec = (int)((sleep_time_millis / 1000) % 60);
        int min = (int)((sleep_time_millis / 1000) / 60) % 60;
        int hour = (int)((sleep_time_millis / 1000) / 3600);
        if(SleepTimeBox_Text != null )
        {
            SleepTimeBox_Text.text = "remained time : " + hour + " h " + min + " m " + sec + " s";
        }

        StartCoroutine("sleepTimeShow");
    }

    /// <summary>
    /// Reverse of Enable_FileFindInput: narrows the input by 0.1 every 0.01 s down to 0, then
    /// clears its text.
    /// </summary>
    IEnumerator Disable_FileFindInput(GameObject inputObj)
    {
        for (int i = 0; i <= 10; i++)
        {
            yield return new WaitForSeconds(0.01f);
            Vector3 s = inputObj.GetComponent<RectTransform>().localScale;
            s.x -= 0.1f;
            if (s.x < 0.0f)
            {
                s.x = 0.0f;
            }
            inputObj.GetComponent<RectTransform>().localScale = s;
            if (s.x <= 0.0f)
            {
                break;
            }
        }

        inputObj.GetComponent<InputField>().text = string.Empty;
    }

    /// <summary>
    /// Filters the file view by the typed text, then collapses both search inputs.
    /// </summary>
    public void MusicFileFindInputEnd()
    {

        string tempS = string.Empty;
        tempS = m_MusicFileInput.GetComponent<InputField>().text;

        m_VerticalSView.MakeFindFileList(tempS);

        StartCoroutine(Disable_FileFindInput(m_MusicFileInput));
        StartCoroutine(Disable_FileFindInput(m_MusicPlaylistInput));

    }

    public void MusicPlaylistFindInputEnd()
    {

        string tempS = string.Empty;
        tempS = m_MusicPlaylistInput.GetComponent<InputField>().text;

        m_VerticalSViewPlayList.MakeFindFilePlayList(tempS);

        StartCoroutine(Disable_FileFindInput(m_MusicFileInput));
        StartCoroutine(Disable_FileFindInput(m_MusicPlaylistInput));
    }

    /// <summary>
    /// Restores both full lists after a search and collapses the inputs.
    /// </summary>
    public void ReturnMusicFileView()
    {
        m_ReturnFromFind.SetActive(false);

        m_VerticalSView.ReturnMusicFileList();
        m_VerticalSViewPlayList.ReturnMusicFilePlayList();


        StartCoroutine(Disable_FileFindInput(m_MusicFileInput));
        StartCoroutine(Disable_FileFindInput(m_MusicPlaylistInput));

    }
    public void AppySavedLocalPos()
    {
        m_VerticalSView.SetLocalPosflag(true);
    }

    public void LoadMusicPlayListButton()
    {
        showPlaylistFile();
    }

    /// <summary>
    /// Climbs one folder, unless Folderdir is a listed music directory, has no parent, or is the
    /// root. Full paths are compared so ".." forms match. Otherwise it returns to the folder list.
    /// For example, from "/s/Music/A" with "/s/Music" listed it shows "/s/Music", and the next
    /// press returns to the list.
    /// </summary>
    public void FolderUpDirectory()
    {
        Debug.Log("Unity : FolderUpDirectory : " + Folderdir);

        string zero_dir = Application.persistentDataPath + "/../../../..";

        if ( !music_dir_list.Contains(Folderdir) && Directory.GetParent(Folderdir) != null && Path.GetFullPath(zero_dir) != Path.GetFullPath(Folderdir))
        {
            Folderdir = Directory.GetParent(Folderdir).FullName;
            showDirFiles(Folderdir, true);
        }
        else
        {
            FolderButton();
        }
    }
    public void FolderGoDirectory(string Dir)
    {
        Debug.Log("Unity : FolderGoDirectory : " + Dir);
        Folderdir = Dir;
        showDirFiles(Folderdir, true);
    }

    /// <summary>
    /// Builds one row per distinct album, artist or genre value, in the order first seen in the
    /// all-music list. Each row's Directory is the first file with that value. No file-name filter
    /// is applied here. A mode outside 1 to 3 breaks at the first record and shows an empty list.
    /// </summary>
    public void SubCategoryMusicFile()
    {
        List<string> m_strs = new List<string>();
        m_strs.Clear();

        m_VerticalSView.Init_VerticalScrollView();

        string AllMusic_Name = Application.persistentDataPath + "/MS3D_AllMusicList.MS3";

        if (!File.Exists(AllMusic_Name))
        {
            return;
        }

        m_AllMusicFileListStream = new FileStream(AllMusic_Name, FileMode.Open, FileAccess.Read);
        if (m_AllMusicFileListStream == null)
        {
            return;
        }

        // Read a text file and make list
        using (StreamReader stream = new StreamReader(m_AllMusicFileListStream, Encoding.Unicode))
        {
            if (stream == null)
            {
                m_AllMusicFileListStream.Close();
                return;
            }

            string line = stream.ReadLine();
            if (line == null || line != "MS3D All Music List")
            {
                stream.Close();
                m_AllMusicFileListStream.Close();
                return;
            }

            stream.ReadLine();
            if (line == null)
            {
                stream.Close();
                m_AllMusicFileListStream.Close();
                return;
            }

            while ((line = stream.ReadLine()) != null)
            {
                string fileName = Path.GetFileName(line);

                string l_title;
                if ((l_title = stream.ReadLine()) == null)
                {
                    break;
                }
                string l_album;
                if ((l_album = stream.ReadLine()) == null)
                {
                    break;
                }
                string l_artist;
                if ((l_artist = stream.ReadLine()) == null)
                {
                    break;
                }
                string l_genre;
                if ((l_genre = stream.ReadLine()) == null)
                {
                    break;
                }
                string l_duration;
                if ((l_duration = stream.ReadLine()) == null)
                {
                    break;
                }
                string j;

                if (m_SubCategoryMode == 1)
                {
                    j = l_album;
                }
                else if (m_SubCategoryMode == 2)
                {
                    j = l_artist;
                }
                else if (m_SubCategoryMode == 3)
                {
                    j = l_genre;
                }
                else
                {
                    break;
                }


                // Values are compared exactly, so "Rock" and "rock" become separate rows.
                if (!m_strs.Contains(j))
                {
                    m_strs.Add(j);

                    VerticalScrollView.MusicFile p = new VerticalScrollView.MusicFile();
                    p.Text = j;
                    p.Directory = line;
                    p.ListAdd = ">>";
                    p.FileFindObj = this.gameObject;
                    p.m_AudioPlayerObj = m_AudioPlayerObj;
                    p.titleObject = messageObject;
                    p.messageObject = messageObject;
                    p.playListScroll = playListScroll;
                    p.title = l_title;
                    p.album = l_album;
                    p.artist = l_artist;
                    p.genre = l_genre;
                    p.duration = l_duration;
                    p.MF = p;

                    m_VerticalSView.testList.Add(p);


                }

            }
            m_VerticalSView.MakeMusicFileList(m_SubCategoryMode + 1, false);

            stream.Close();
            m_AllMusicFileListStream.Close();

        }


    }

    /// <summary>
    /// After 0.1 s, shows the files whose album, artist or genre equals category and whose names
    /// pass the filter. A "../" row comes first and carries category in its Directory. Mode is
    /// reset to 0 to mark the drill-down, while m_SubCategoryModeSave keeps 1 to 3.
    /// </summary>
    public IEnumerator ShowSubCategoryMusicFile(string category, int mode)
    {

        VerticalScrollView.MusicFile p = new VerticalScrollView.MusicFile();

        yield return new WaitForSeconds(0.1f);
        m_SubCategoryMode = 0;
        m_VerticalSView.Init_VerticalScrollView();

        p = new VerticalScrollView.MusicFile();

        p.Text = "../";
        p.Directory = category;
        p.ListAdd = "Up";
        p.FileFindObj = this.gameObject;
        p.m_AudioPlayerObj = m_AudioPlayerObj;
        p.titleObject = messageObject;
        p.messageObject = messageObject;
        p.playListScroll = playListScroll;
        p.title = string.Empty;
        p.album = string.Empty;
        p.artist = string.Empty;
        p.genre = string.Empty;
        p.duration = "0";
        p.MF = p;

        m_VerticalSView.testList.Add(p);


        string AllMusic_Name = Application.persistentDataPath + "/MS3D_AllMusicList.MS3";

        if (!File.Exists(AllMusic_Name))
        {
            yield break;
        }

        m_AllMusicFileListStream = new FileStream(AllMusic_Name, FileMode.Open, FileAccess.Read);
        if (m_AllMusicFileListStream == null)
        {
            yield break;
        }

        // Read a text file and make list
        using (StreamReader stream = new StreamReader(m_AllMusicFileListStream, Encoding.Unicode))
        {
            if (stream == null)
            {
                m_AllMusicFileListStream.Close();
                yield break;
            }

            string line = stream.ReadLine();
            if (line == null || line != "MS3D All Music List")
            {
                stream.Close();
                m_AllMusicFileListStream.Close();
                yield break;
            }

            stream.ReadLine();
            if (line == null)
            {
                stream.Close();
                m_AllMusicFileListStream.Close();
                yield break;
            }

            while ((line = stream.ReadLine()) != null)
            {
                string fileName = Path.GetFileName(line);

                string l_title;
                if ((l_title = stream.ReadLine()) == null)
                {
                    break;
                }
                string l_album;
                if ((l_album = stream.ReadLine()) == null)
                {
                    break;
                }
                string l_artist;
                if ((l_artist = stream.ReadLine()) == null)
                {
                    break;
                }
                string l_genre;
                if ((l_genre = stream.ReadLine()) == null)
                {
                    break;
                }
                string l_duration;
                if ((l_duration = stream.ReadLine()) == null)
                {
                    break;
                }
                string j;
                if (mode == 1)
                {
                    j = l_album;
                }
                else if (mode == 2)
                {
                    j = l_artist;
                }
                else if (mode == 3)
                {
                    j = l_genre;
                }
                else
                {
                    break;
                }

                if (category.Equals(j))
                {
                    if (filter != string.Empty && !Regex.IsMatch(fileName, filter, RegexOptions.IgnoreCase))
                    {
                        continue;
                    }


                    p = new VerticalScrollView.MusicFile();
                    p.Text = fileName;
                    p.Directory = line;
                    bool isAddList = false;
                    for (int i = 0; i < m_VerticalSViewPlayList.testList.Count; i++)
                    {
                        if (m_VerticalSViewPlayList.testList[i].dir == p.Directory)
                        {
                            isAddList = true;
                            break;
                        }
                    }
                    if (isAddList)
                    {
                        p.ListAdd = "List>>";
                    }
                    else
                    {
                        p.ListAdd = "Add";
                    }

                    p.FileFindObj = this.gameObject;
                    p.m_AudioPlayerObj = m_AudioPlayerObj;
                    p.titleObject = messageObject;
                    p.messageObject = messageObject;
                    p.playListScroll = playListScroll;
                    p.title = l_title;
                    p.album = l_album;
                    p.artist = l_artist;
                    p.genre = l_genre;
                    p.duration = l_duration;
                    p.MF = p;

                    m_VerticalSView.testList.Add(p);


                }

            }

            m_VerticalSView.MakeMusicFileList(1, false);

            stream.Close();
            m_AllMusicFileListStream.Close();

        }


    }


    /// <summary>
    /// Saves the scroll position before the view is replaced. Modes 1 to 3 open a category and mode
    /// 4 opens a folder; modes 0, 5 and 6 do nothing.
    /// </summary>
    public void ShowSubMusicFiles(string category)
    {
        m_VerticalSView.SaveLocalPosY();

        if (m_SubCategoryMode == 1 || m_SubCategoryMode == 2 || m_SubCategoryMode == 3)
        {
            StartCoroutine(ShowSubCategoryMusicFile(category, m_SubCategoryMode));

        }
        else if (m_SubCategoryMode == 4)
        {
            Folderdir = category;
            showDirFiles(Folderdir, true);

        }


    }

    /// <summary>
    /// Starts the batch add in Update. Only items already marked selected are added, since
    /// AddPlayList returns at once for the others.
    /// </summary>
    public void AddAllMusicFilesInPlayList()
    {
        PlayListAddingStart = true;
        PlayListAdding_Count = 0;
    }

    /// <summary>
    /// Finds the first file-view item with this exact path, marks it selected so AddPlayList will
    /// act on it, and saves the playlist. A path not in the view does nothing.
    /// </summary>
    public void AddMusicFileInPlayList(string path, bool addORdel)
    {
        int index = -1;
        for (int i = 0; i < m_VerticalSView.testList.Count; i++)
        {
            if (m_VerticalSView.testList[i].Directory == path)
            {
                index = i;
                break;
            }
        }

        if (index != -1)
        {
            m_VerticalSView.testList[index].selected = true;
            AddPlayList(index, addORdel);
            m_VerticalSViewPlayList.MakeMusicPlayListList();
            messageObject.SetActive(false);
            BasicPlayListSave();
        }
    }


    /// <summary>
    /// Adds or removes one file-view item in the playlist and updates that item's mark. An add is
    /// refused when the path is already in the playlist, and the overlay then keeps the "Exist
    /// File" message. An add also needs the file to exist on disk. The new entry's ID is the
    /// incremented ClipsCount.
    /// </summary>
    public void AddPlayList(int index, bool addORdel)
    {
        if (!m_VerticalSView.testList[index].selected)
        {
            return;
        }
        int playlist_index = -1;
        string tempFilenameHolder;
        string l_dir = m_VerticalSView.testList[index].Directory;
        string l_duration = m_VerticalSView.testList[index].duration;
        func_end = false;

        tempFilenameHolder = l_dir;
        messageObject.SetActive(true);
        if (addORdel)
        {
            setMessage("Adding Playlist : \n" + Path.GetFileNameWithoutExtension(tempFilenameHolder));
        }
        else
        {
            setMessage("Delete Playlist : \n" + Path.GetFileNameWithoutExtension(tempFilenameHolder));
        }

        Debug.Log("Unity : Audio L1 ");

        // Add인 경우는 중복 리스트 불가능, 삭제인 경우는 해당 리스트 index 탐색
        if (addORdel)
        {
            // check Exist Playlist 

            for (int i = 0; i < m_VerticalSViewPlayList.testList.Count; i++)
            {
                if (m_VerticalSViewPlayList.testList[i].dir == tempFilenameHolder)
                {
                    // show messages
                    setMessage("Exist File !! : \n" + Path.GetFileNameWithoutExtension(tempFilenameHolder));
                    return;
                }
            }

        }
        else
        {
            for (int i = 0; i < m_VerticalSViewPlayList.testList.Count; i++)
            {
                if (m_VerticalSViewPlayList.testList[i].dir == tempFilenameHolder)
                {
                    playlist_index = i;
                    break;
                }
            }
        }

        Debug.Log("Unity : Audio L2 ");

        // Add
        if (addORdel)
        {
            // file존재하는지 체크
            if (File.Exists(tempFilenameHolder))
            {
                ClipsCount++;

                VerticalScrollViewPlayList.MusicPlayList p = new VerticalScrollViewPlayList.MusicPlayList();
                p.ID = ClipsCount;
                p.dir = l_dir;
                p.duration = l_duration;


                m_VerticalSViewPlayList.testList.Add(p);


                m_VerticalSView.testList[index].ListAdd = "List>>";
                // ListObj is null when the row has no object on screen. The mark text is then only
                // stored in the item's data.
                GameObject tempObj = m_VerticalSView.testList[index].ListObj;

                if (tempObj != null)
                {
                    tempObj.transform.FindChild("ListAdd").FindChild("ListAddText").GetComponent<Text>().text = "List>>";
                }

            }
            else
            {
                Debug.Log("Unity : The file does not exist: " + tempFilenameHolder);
            }

        }
        else
        { // DEL
            ClipsCount--;

            // Delete From playlist-------
            m_VerticalSView.testList[index].ListAdd = "Add";
            GameObject tempObj = m_VerticalSView.testList[index].ListObj;

            if (tempObj != null)
            {
                tempObj.transform.FindChild("ListAdd").FindChild("ListAddText").GetComponent<Text>().text = "Add";
            }

            // Delete From testList ---------
            if (playlist_index != -1)
            {
                m_VerticalSViewPlayList.testList.RemoveAt(playlist_index);
            }

        }


        //----------------------------------

        func_end = true;
    }


    /// <summary>
    /// File-box navigation: moves dir to its parent and lists it through showFiles, which writes no
    /// list file while no scan is running.
    /// </summary>
    public void upDirectory()
    {
        if (Directory.GetParent(dir) != null)
        {
            dir = Directory.GetParent(dir).FullName;
            showFiles(dir);
        }
    }

    public void setTitle(string text)
    {
        if (titleObject != null)
        {
            titleObject.GetComponent<Text>().text = (text);
        }
    }

    /// <summary>
    /// Needs a child named "Text" carrying a Text component under messageObject.
    /// </summary>
    public void setMessage(string text)
    {
        if (messageObject != null)
        {
            messageObject.transform.Find("Text").GetComponent<Text>().text = (text);
        }
    }



    /// <summary>
    /// Only changes the name. BasicMusicPlayListPreSearch must run afterwards to load that file and
    /// store the name in PlayerPrefs.
    /// </summary>
    public void setPlayListName(string Name)
    {
        m_PlayListName = Name;
    }


    /// <summary>
    /// Creates "&lt;typed name&gt;.PLT" (for example "Road" gives "Road.PLT"), overwriting any file
    /// of that name. In save-as mode it copies the current playlist into the file; otherwise the
    /// file is left empty. It then switches to the new file and reloads it.
    /// </summary>
    public void makeNewPlayListFile()
    {
        if (playListInputObj != null)
        {
            playListInputObj.SetActive(false);

            string name = playListInputObj.transform.FindChild("Text").GetComponent<Text>().text;
            name += ".PLT";
            string BasicPlayList_Name = Application.persistentDataPath + "/" + name;
            string VerAppleEdit = "Ver 1.0.1";

            m_AllMusicFileListStream = new FileStream(BasicPlayList_Name, FileMode.Create, FileAccess.Write);
            if (m_AllMusicFileListStream == null)
            {
                return;
            }
            m_AllMusicFilewriter = new StreamWriter(m_AllMusicFileListStream, Encoding.Unicode);
            m_AllMusicFilewriter.WriteLine("MS3D Basic Play List");
            m_AllMusicFilewriter.WriteLine(VerAppleEdit);
            if (m_saveAsMode)
            {
                for (int i = 0; i < m_VerticalSViewPlayList.testList.Count; i++)
                {
                    m_AllMusicFilewriter.WriteLine(m_VerticalSViewPlayList.testList[i].dir);
                    m_AllMusicFilewriter.WriteLine(m_VerticalSViewPlayList.testList[i].duration);
                }
            }
            m_AllMusicFilewriter.Close();
            m_AllMusicFileListStream.Close();

            m_PlayListName = name;
            BasicMusicPlayListPreSearch();
        }
    }



    /// <summary>
    /// SAVE appends the first extension when the text has no dot. OPEN tries each extension in
    /// order and keeps the first file that exists. For example, "song" with only song.mp3 present
    /// gives "song.mp3". A relative name is resolved against the working directory, not dir. With
    /// no existing file, no callback is made.
    /// </summary>
    public void Yes()
    {
        string result = fileInput.text;
        if (openSave == OPENSAVE.SAVE)
        {
            if (!fileInput.text.Contains(".") && extensions.Count > 0)
            {
                result = result + extensions[0];
            }
        }
        else
        { // OPEN
            if (!fileInput.text.Contains(".") && extensions.Count > 0)
            {
                for (int i = 0; i < extensions.Count; i++)
                {
                    string tempstr = result + extensions[i];
                    if (File.Exists(tempstr))
                    {
                        result = tempstr;
                        break;
                    }
                }
            }
            if (!File.Exists(result))
            {
                Debug.Log("Can't return. File does not exist: " + result);
                return;
            }

        }
        if (callbackYes != null)
        {
            callbackYes(result);
        }
    }



    public void No()
    {
        if (callbackNo != null)
        {
            callbackNo();
        }
    }

    /// <summary>
    /// Signature of the cancel callback called by No.
    /// </summary>
    public delegate void Del1();

    /// <summary>
    /// Signature of the confirm callback, which receives the chosen path from Yes.
    /// </summary>
    public delegate void Del2(string s);

    /// <summary>
    /// Ends a running folder scan: the list files opened at its start are written out with what
    /// it found so far and closed, and the next scan starts afresh.
    /// </summary>
    public void searchingCancel()
    {
        // While firstEnter is still true, Update has not yet opened the list files for this scan,
        // so there is nothing to close.
        if (SearchingStart && !firstEnter)
        {
            AllMusicFileListClose();
            for (int i = 0; i < music_dir_list.Count; i++)
            {
                m_MusicDirwriter.WriteLine(music_dir_list[i]);
            }
            MusicDirListClose();
        }
        SearchingStart = false;
        firstEnter = true;
        dir_list.Clear();
    }
}

using System;
using System.IO;
using System.Linq;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using Xunit;

/// <summary>One test a job of the player, through the scene as the player builds it.</summary>
public class JobTests
{
    static void Scan(Harness h)
    {
        h.Run("call FileFind FileFindAllMusic searchingAllMusicFiles");
        h.Until(() => h.Rows().Length > 0);
    }

    [Fact]
    public void ScanMusicListsTheFilesAndWritesBothLists()
    {
        using (var h = new Harness())
        {
            Scan(h);
            Assert.Equal(new[] { "Blue", "Green", "Mp3 Song", "Red" }, h.Rows());
            string[] all = h.ReadList("MS3D_AllMusicList.MS3");
            Assert.Equal(2 + 6 * 4, all.Length);
            int blue = Array.IndexOf(all, h.Path_("Music/Jazz/blue.wav"));
            Assert.Equal(new[] { "Blue", "Night", "Ann", "Jazz" }, all.Skip(blue + 1).Take(4));
            Assert.Equal(new[] { h.Path_("Music/Jazz"), h.Path_("Music/Rock") }, h.ReadList("MS3D_MusicDirList.MS3").Skip(2));

            h.Run("call MusicButtons BottomButton onButton3Click");
            Assert.True(h.Scene.Find("SearchYN").activeSelf);
        }
    }

    static void Click(Harness h, string row, string list = "FileList")
    {
        h.Run("call " + h.Row(row, list) + (list == "PlayList" ? " bl_ClipInfo" : " MusicFileListButton") + " onButtonClick");
    }

    static void Play(Harness h, string row)
    {
        Click(h, row);
        h.Run("call SubMenu bl_SubMenu on_button_play");
        h.Until(() => h.Text("Title/Text") == row);
    }

    [Fact]
    public void FolderScanGoesBreadthFirstFromTheStorageRootAndSkipsAndroidData()
    {
        using (var h = new Harness())
        {
            h.Run("set FileFind FileFindAllMusic SearchingStart true");
            h.Step(0.2f);
            Assert.False(h.Get<FileFindAllMusic>("FileFind").SearchingStart);
            string[] paths = h.ReadList("MS3D_AllMusicList.MS3").Skip(2).Where((l, i) => i % 6 == 0).ToArray();
            Assert.Equal(new[] { "catalogue.json", "notes.txt" }, paths.Take(2).Select(Path.GetFileName).OrderBy(p => p));
            Assert.Equal(new[] { "Jazz", "Jazz", "Rock", "Rock" }, paths.Skip(2).Select(p => Path.GetFileName(Path.GetDirectoryName(p))));
            Assert.Equal(6, h.Rows().Length);
            Assert.Equal(new[] { h.Storage }, h.ReadList("MS3D_MusicDirList.MS3").Skip(2));
        }
    }

    [Fact]
    public void AllAndTitleListsComeFromTheSavedListAndAFirstVisitScans()
    {
        using (var h = new Harness())
        {
            h.Run("call FileFind FileFindAllMusic AllMusicFilesButton");
            h.Until(() => h.Rows().Length == 4);
            Assert.Contains("1) blue.wav", h.Show("FileList"));
            h.Run("call FileFind FileFindAllMusic TitleMusicFileButton");
            Assert.Equal(new[] { "Blue", "Green", "Mp3 Song", "Red" }, h.Rows());
            Assert.Contains("1) Blue", h.Show("FileList"));
        }
    }

    [Fact]
    public void CategoryRowsOpenTheirFilesAndUpReturnsToTheOldScrollPlace()
    {
        using (var h = new Harness())
        {
            Scan(h);
            h.Run("call FileFind FileFindAllMusic ArtistMusicFileButton");
            Assert.Equal(new[] { "Ann", "Bob", "Mp3 Artist" }, h.Rows());
            h.Run("call FileFind FileFindAllMusic AlbumsMusicFileButton");
            Assert.Equal(new[] { "Day", "Mp3 Album", "Night" }, h.Rows());
            RectTransform content = h.Get<RectTransform>("FileList/Content");
            content.localPosition = content.localPosition + new Vector3(0, 30, 0);
            float place = content.localPosition.y;
            Click(h, "Night");
            h.Step(0.2f);
            Assert.Equal(new[] { "Up Directory", "Blue", "Green" }, h.Rows());
            Click(h, "Up Directory");
            Assert.Equal(new[] { "Day", "Mp3 Album", "Night" }, h.Rows());
            Assert.Equal(place, content.localPosition.y, 3);
            h.Run("call FileFind FileFindAllMusic GenreMusicFileButton");
            Assert.Equal(new[] { "Jazz", "Rock" }, h.Rows());
        }
    }

    [Fact]
    public void FoldersShowTheMusicFoldersTheirContentsAndGoUp()
    {
        using (var h = new Harness())
        {
            Scan(h);
            h.Run("call FileFind FileFindAllMusic FolderButton");
            Assert.Equal(new[] { "Root (sdcard)", "Jazz", "Rock" }, h.Rows());
            Click(h, "Jazz");
            Assert.Equal(new[] { "../", "blue.wav", "green.wav" }, h.Rows().OrderBy(r => r, StringComparer.Ordinal));
            Click(h, "../");
            Assert.Equal(new[] { "Root (sdcard)", "Jazz", "Rock" }, h.Rows());
            Click(h, "Root (sdcard)");
            Assert.Equal(new[] { "../", "Android", "Music" }, h.Rows().OrderBy(r => r, StringComparer.Ordinal));
            Click(h, "Music");
            Assert.Equal(new[] { "../", "Jazz", "Rock" }, h.Rows().OrderBy(r => r, StringComparer.Ordinal));
            Click(h, "../");
            Assert.Equal(new[] { "../", "Android", "Music" }, h.Rows().OrderBy(r => r, StringComparer.Ordinal));
        }
    }

    [Fact]
    public void RecentListsEachPlayedFileNewestFirstAndKeepsItInAFile()
    {
        using (var h = new Harness())
        {
            Scan(h);
            Play(h, "Blue");
            Play(h, "Red");
            Assert.Equal(new[] { h.Path_("Music/Rock/red.wav"), h.Path_("Music/Jazz/blue.wav") }, h.ReadList("MS3D_RecentMusicList.MS3").Skip(2));
            h.Start();
            h.Run("call FileFind FileFindAllMusic RecentMusicFileButton");
            Assert.Equal(new[] { "red.wav", "blue.wav" }, h.Rows());
        }
    }

    [Fact]
    public void FavouritesAreAddedAndRemovedThroughTheSubMenuStar()
    {
        using (var h = new Harness())
        {
            Scan(h);
            Click(h, "Blue");
            Assert.Equal("★", h.Text("SubMenu/Control/PivotFavorite/Favorite/Mark"));
            h.Run("call SubMenu bl_SubMenu on_button_favorite");
            Assert.Equal(1, h.Scene.Find(h.Row("Blue")).transform.Find("Favorite").GetComponent<Text>().color.a);
            Assert.Equal(new[] { h.Path_("Music/Jazz/blue.wav") }, h.ReadList("MS3D_FavoriteMusicList.MS3").Skip(2));
            h.Run("call FileFind FileFindAllMusic FavoriteMusicFileButton");
            Assert.Equal(new[] { "blue.wav" }, h.Rows());
            Click(h, "blue.wav");
            Assert.Equal("☆", h.Text("SubMenu/Control/PivotFavorite/Favorite/Mark"));
            h.Run("call SubMenu bl_SubMenu on_button_favorite");
            Assert.Empty(h.Rows());

            h.Run("call FileFind FileFindAllMusic AllSoundCloudSearch 0");
            h.Until(() => h.Rows("RadioList").Length == 2);
            Click(h, "Fan", "RadioList");
            h.Run("call SubMenu bl_SubMenu on_button_favorite");
            Assert.Equal(new[] { "0 12" }, h.ReadList("MS3D_FavoriteURLMusicList.MS3").Skip(2));
            h.Run("call FileFind FileFindAllMusic AllSoundCloudSearch 3");
            Assert.Equal(new[] { "Fan" }, h.Rows("RadioList"));
        }
    }

    [Fact]
    public void SearchFiltersTheMusicAndPlayListsAndReturnRestoresThem()
    {
        using (var h = new Harness())
        {
            Scan(h);
            h.Run("set MusicFind InputField text JAZZ");
            h.Run("call FileFind FileFindAllMusic MusicFileFindInputEnd");
            Assert.Equal(new[] { "Blue", "Green", "Mp3 Song" }, h.Rows());
            h.Run("set MusicFind InputField text ann");
            h.Run("call FileFind FileFindAllMusic MusicFileFindInputEnd");
            Assert.Equal(new[] { "Blue", "Red" }, h.Rows());
            h.Run("call FileFind FileFindAllMusic ReturnMusicFileView");
            Assert.Equal(4, h.Rows().Length);

            h.Get<FileFindAllMusic>("FileFind").AddMusicFileInPlayList(h.Path_("Music/Jazz/blue.wav"), true);
            h.Get<FileFindAllMusic>("FileFind").AddMusicFileInPlayList(h.Path_("Music/Rock/red.wav"), true);
            h.Run("set PlayListFind InputField text rock");
            h.Run("call FileFind FileFindAllMusic MusicPlaylistFindInputEnd");
            Assert.Equal(new[] { "red" }, h.Rows("PlayList"));
            h.Run("call FileFind FileFindAllMusic ReturnMusicFileView");
            Assert.Equal(new[] { "blue", "red" }, h.Rows("PlayList"));
        }
    }
}

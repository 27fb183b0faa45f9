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
}

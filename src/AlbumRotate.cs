/*
 * Animates an album image. Every 0.1 seconds it turns the object 2 degrees around its local y axis
 * and moves the RawImage alpha by 0.025, reversing direction when alpha leaves the 0.3 to 0.7
 * range, so the image pulses while it spins.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class AlbumRotate : MonoBehaviour
{
    private float delta;
    public RawImage mAlbum;

    // Use this for initialization
    public void Start()
    {
        delta = 0.025f;
        StartCoroutine(RotateAlbum());
    }


    /************************************************************
     * 앨범에 장식 회전
     *************************************************************/
    private IEnumerator RotateAlbum()
    {

        Vector3 a1 = transform.GetComponent<RectTransform>().localEulerAngles;
        Color cc = mAlbum.color;

        cc.a += delta;
        // The bound is checked after the step, so alpha can go slightly past a limit, for example
        // to 0.725, before it turns back.
        if (cc.a > 0.7f || cc.a < 0.3f)
        {
            delta = -delta;
        }


        a1.y += 2.0f;

        transform.GetComponent<RectTransform>().localEulerAngles = a1;
        mAlbum.color = cc;


        yield return new WaitForSeconds(0.1f);

        // Each pass starts a new coroutine instead of looping, so the animation runs until its
        // coroutines are stopped.
        StartCoroutine(RotateAlbum());
    }
}

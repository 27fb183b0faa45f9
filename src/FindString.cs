/*
 * Two string helpers: a substring test and a count of line-break characters.
 */
using UnityEngine;

public class FindString : MonoBehaviour {

    // Use this for initialization
    void Start () {
	}

    public bool IsContainString(string targetString, string findString)
    {      
        return targetString.Contains(findString);
    }

    public int getLineNum(string targetString)
    {
        int i;
        int result = 0;

        for (i = 0; i < targetString.Length; i++)
        {
            // Each '\n' and each '\r' counts on its own, so "a\r\nb" gives 2.
            if (targetString[i] == '\n' || targetString[i] == '\r') result++;
        }
        return result;
    }
}

/*
 * Turns a Korean account class label into a sort key made of a two-digit order number, the label
 * itself and a suffix. The first method adds the _B suffix and the second adds _A; both use the
 * same sixteen labels in the same order. The numeric prefix lets a plain string sort put the
 * classes in a fixed order, from 01 to 16. Any label that is not in the list, null included, falls
 * back to the 16_기타 key.
 */
using UnityEngine;

public class AccountClassSub : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {
    }


    /// <summary>
    /// Each label is compared exactly with ==, so a label with extra spaces counts as unknown. For
    /// example, 은행 gives 03_은행_B, while an unlisted label drops through every branch to the final
    /// return.
    /// </summary>
    public string GetSortNameOfAccoutClass(string accountClass)
    {
        if (accountClass == "카드")
        {
            return "01_카드_B";
        }
        else if (accountClass == "현금")
        {
            return "02_현금_B";
        }
        else if (accountClass == "은행")
        {
            return "03_은행_B";
        }
        else if (accountClass == "저축")
        {
            return "04_저축_B";
        }
        else if (accountClass == "펀드")
        {
            return "05_펀드_B";
        }
        else if (accountClass == "연금")
        {
            return "06_연금_B";
        }
        else if (accountClass == "보험")
        {
            return "07_보험_B";
        }
        else if (accountClass == "주식")
        {
            return "08_주식_B";
        }
        else if (accountClass == "부동산")
        {
            return "09_부동산_B";
        }
        else if (accountClass == "장기부채")
        {
            return "10_장기부채_B";
        }
        else if (accountClass == "단기부채")
        {
            return "11_단기부채_B";
        }
        else if (accountClass == "기타고정")
        {
            return "12_기타고정_B";
        }
        else if (accountClass == "기타금융")
        {
            return "13_기타금융_B";
        }
        else if (accountClass == "기타현금")
        {
            return "14_기타현금_B";
        }
        else if (accountClass == "기타부채")
        {
            return "15_기타부채_B";
        }
        else if (accountClass == "기타")
        {
            return "16_기타_B";
        }

        // Reached for every label that matched nothing above, so unknown classes sort at the end
        // together with 기타.
        return "16_기타_B";
    }


    /// <summary>
    /// Uses the same table as GetSortNameOfAccoutClass but with the _A suffix. In an ordinal sort
    /// the two keys for one class end up next to each other, and 03_은행_A comes before 03_은행_B.
    /// </summary>
    public string GetSortNameOfAccoutClassBar(string accountClass)
    {
        if (accountClass == "카드")
        {
            return "01_카드_A";
        }
        else if (accountClass == "현금")
        {
            return "02_현금_A";
        }
        else if (accountClass == "은행")
        {
            return "03_은행_A";
        }
        else if (accountClass == "저축")
        {
            return "04_저축_A";
        }
        else if (accountClass == "펀드")
        {
            return "05_펀드_A";
        }
        else if (accountClass == "연금")
        {
            return "06_연금_A";
        }
        else if (accountClass == "보험")
        {
            return "07_보험_A";
        }
        else if (accountClass == "주식")
        {
            return "08_주식_A";
        }
        else if (accountClass == "부동산")
        {
            return "09_부동산_A";
        }
        else if (accountClass == "장기부채")
        {
            return "10_장기부채_A";
        }
        else if (accountClass == "단기부채")
        {
            return "11_단기부채_A";
        }
        else if (accountClass == "기타고정")
        {
            return "12_기타고정_A";
        }
        else if (accountClass == "기타금융")
        {
            return "13_기타금융_A";
        }
        else if (accountClass == "기타현금")
        {
            return "14_기타현금_A";
        }
        else if (accountClass == "기타부채")
        {
            return "15_기타부채_A";
        }
        else if (accountClass == "기타")
        {
            return "16_기타_A";
        }
        // The same fallback as the _B version, so unknown labels again go to position 16.
        return "16_기타_A";
    }

}

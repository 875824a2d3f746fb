/*
 * Data holder with public fields, filled one by one after the empty constructor or all at once by
 * the three-argument constructor.
 */
using UnityEngine;

//年代ガチャの購入エラーで通知する情報入力
public class PurchaseAgeData
{
    public string productID;
    public int ageID;
    public int productIndex;
    public PurchaseAgeData()
    {

    }
    public PurchaseAgeData(int _ageID, string _productID, int _productIndex)
    {
        this.productID = _productID;
        this.ageID = _ageID;
        this.productIndex = _productIndex;
    }

}

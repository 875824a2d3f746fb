using System;

/// <summary>
/// 所持している設計図のセーブ用データ（今のところ読み書きする処理はない）
/// </summary>
[Serializable]
public class recipeData
{
}

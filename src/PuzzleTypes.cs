/*
 * Plain data shapes for the assembly screen: the board record with its layout and placed parts,
 * and a descriptor naming a part's resource folder and file.
 */
using UnityEngine;

/// <summary>
/// 合成画面で使用するクラスを格納（外部にだしたほうが見やすいと思うので）
/// </summary>

public class BoardInfo    // ボード情報.
{
    public int board_type;// 0 パーツ配置ボード、1完成ボード.
    public string[] MBLayout; // 合成盤のレイアウト.
    public int status;          // 状態。ロックされているかどうか。0ロック,1解除
    public partsOnBoardInfo[] partsList;    // 合成盤のパーツ情報.
};

public class LoadPartsData
{
    public int idx;
    public string partsName;
    public string folderName;
    public string fileName;

    public LoadPartsData(int _idx, string _partsName, string _folderName, string _fileName) {
        idx = _idx;
        partsName = _partsName;
        folderName = _folderName;
        fileName = _fileName;
    }
};

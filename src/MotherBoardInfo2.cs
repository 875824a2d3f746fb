//=========================================================
//マザーボードのレイアウト情報クラス
//=========================================================

using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

//=========================================================
//MotherBoardInfo2クラス
//概要：パーツを設置可能な区画に関連するシステム
//継承：MonoBehaviour
//=========================================================
public class MotherBoardInfo2 : MonoBehaviour
{
	/// <summary>
	/// Compared against each part's typeID in setEcBoxInfo: parts of this type are set to the
	/// settingEc state, and all other parts in settingEc are set back to setting.
	/// </summary>
	private const int mbl_01 = 1;

	[SerializeField] private GameObject RootObj;
	[SerializeField] private GameObject ImageOrg;
	private float partsExitArea;
	private int boardXsize = 0;
	private int boardYsize = 0;
	/// <summary>
	/// Cell codes per row and column, read from the doll's MBLayout strings. 0 means no cell; the
	/// same codes also seed layout, orgLayout and mbLayout in row-major order.
	/// </summary>
	public int[,] mbBox = new int[7, 7];          //基盤レイアウト
	/// <summary>
	/// One UI image per cell, indexed like mbBox. setReInitMB and setEcBoxInfo reuse these instead
	/// of creating new ones.
	/// </summary>
	GameObject[,] mbGmBox = new GameObject[7, 7];    //基盤オブジェクトレイアウト
	/// <summary>
	/// Working copy of mbBox for colouring. setEcBoxInfo resets it from mbBox, then writes 5 into
	/// every cell that should be shown white.
	/// </summary>
	int[,] ecBox = new int[7, 7];                    //色変え用基盤レイアウト
	List<int> layout = new List<int>();
	/// <summary>
	/// Cell codes as loaded, kept so reSetLayoutInfo can undo codes written by setLayoutInfo and
	/// removeLayoutInfo.
	/// </summary>
	List<int> orgLayout = new List<int>();

	/// <summary>
	/// Per-cell record at index row*7+column, holding the current code, the local position, and any
	/// placed part's ID and object.
	/// </summary>
	public List<MotherBoardLayoutData> mbLayout = new List<MotherBoardLayoutData>();
	//=========================================================
	//内部変数
	//=========================================================
	private float partsXYsize = 64.0f;
	/// <summary>
	/// Cells per side. Loops cast it to int (7), and half of it truncates to 3, so the centre cell
	/// sits at local position (0,0).
	/// </summary>
	private float partsXYWidth = 7.0f; //隣接チェックなので奇数
	public MotherBoardInfo2()
	{
	}
	/// <summary>
	/// Call once per board before any other method, because it fills the lists and image grid that
	/// setReInitMB and every index-based lookup expect to hold 49 entries.
	/// </summary>
	public void setInitialMotherBoard()
	{
		int i, j;
		int counter = 0;

		//設定されたドールパラメーターを使用してMB情報をロードする
		SO_DollBoardParams so_DollBoardParams = GlobalGameData.getNowSelectDoll();

		Debug.Log("今のdollname:" + so_DollBoardParams.s_dollName + " ID:" + so_DollBoardParams.i_dollTypeID + " serialID:" + so_DollBoardParams.i_id);

		for (i = 0; i < partsXYWidth; i++)
		{
			for (j = 0; j < partsXYWidth; j++)
			{
				// Each row string is read one character per column, so every row needs at least 7
				// digits; int.Parse throws on any other character.
				mbBox[i, j] = int.Parse(so_DollBoardParams.MBLayout[i].Substring(j, 1));
				ecBox[i, j] = mbBox[i, j];

				layout.Add(mbBox[i, j]);
				orgLayout.Add(mbBox[i, j]);

				// counter runs 0..48 in the same row-major order as the loops, so mbLayout[k] is
				// cell (k/7, k%7).
				mbLayout.Add(new MotherBoardLayoutData(counter++, mbBox[i, j]));
			}
		}

		float mbXpos2 = 0f;
		float mbYpos2 = 0f;
		// 64 * 3 = 192, so cell (0,0) sits at (-192, 192), and cell (6,6) at (192, -192).
		float defVal2 = partsXYsize * (int)(partsXYWidth / 2);
		mbXpos2 = defVal2 * -1;
		mbYpos2 = defVal2;


		for (i = 0; i < (int)partsXYWidth; i++)
		{
			mbXpos2 = defVal2 * -1;
			for (j = 0; j < (int)partsXYWidth; j++)
			{
				GameObject obj = null;
				bool checkBonus = false;
				int matchIndex = 0;

				if (GlobalUtility.useBonusArea())
				{
					// Bonus entries name cells by row-major index. For example, row 2, column 3
					// gives 2*7+3 = 17, and the first matching entry wins.
					int sum = i * (int)partsXYWidth + j;
					for (int bonusarea = 0; bonusarea < so_DollBoardParams.MBBonusList.Count; bonusarea++)
					{
						if (sum == so_DollBoardParams.MBBonusList[bonusarea].layoutID)
						{
							matchIndex = bonusarea;
							checkBonus = true;
							break;
						}
					}
				}

				if (checkBonus)
				{
					GameObject prefab = RootObj.GetComponent<PartsDataLists>().AreaBonusIconMB;
					obj = Instantiate(prefab, Vector3.zero, Quaternion.identity) as GameObject;

					int nbonus = GlobalUtility.ConvBonusTypeIDtoIconIndexID(so_DollBoardParams.MBBonusList[matchIndex].typeID);
					// When the lookup returns -1 the first sprite is used; any other value n
					// selects entry n-1.
					if (nbonus != -1)
					{
						obj.transform.Find("BonusName/ImageBonus").GetComponent<Image>().sprite = RootObj.GetComponent<PartsDataLists>().AreaBonusTypeList[nbonus - 1];
					}
					else
					{
						obj.transform.Find("BonusName/ImageBonus").GetComponent<Image>().sprite = RootObj.GetComponent<PartsDataLists>().AreaBonusTypeList[0];
					}

					nbonus = GlobalUtility.ConvBonusPlusIDtoIconIndexID(so_DollBoardParams.MBBonusList[matchIndex].typeID);
					if (nbonus != -1)
					{
						obj.transform.Find("BonusName/ImageNum").GetComponent<Image>().sprite = RootObj.GetComponent<PartsDataLists>().AreaBonusPlusList[nbonus - 1];
					}
					else
					{
						obj.transform.Find("BonusName/ImageNum").GetComponent<Image>().sprite = RootObj.GetComponent<PartsDataLists>().AreaBonusPlusList[0];
					}

					obj.transform.SetParent(RootObj.GetComponent<PuzzleMenu>().folder_areaBonus.transform);

					obj.transform.localPosition = new Vector3(mbXpos2, mbYpos2, 0);
					obj.transform.localScale = new Vector3(1, 1, 1);
					obj.transform.localEulerAngles = new Vector3(0.0f, 0.0f, 0.0f);

					RootObj.GetComponent<PuzzleMenu>().createBonusAreaObject(matchIndex, obj);
				}

				//置くオブジェクト
				GameObject sampleImg = Instantiate(ImageOrg, Vector3.zero, Quaternion.identity) as GameObject;

				sampleImg.name = "Image[" + i + "][" + j + "]";

				sampleImg.transform.SetParent(this.gameObject.transform);
				sampleImg.transform.localPosition = new Vector3(mbXpos2, mbYpos2, 0);
				sampleImg.transform.localScale = new Vector3(1, 1, 1);
				sampleImg.transform.localEulerAngles = new Vector3(0.0f, 0.0f, 0.0f);
				mbGmBox[i, j] = sampleImg;

				// Cells coded 0 are hidden, and they stop receiving UI raycasts, so pointer hits
				// pass through them.
				if (mbBox[i,j] == 0)
				{
					sampleImg.SetActive(false);
					sampleImg.GetComponent<Image>().raycastTarget = false;
				}

				mbXpos2 += partsXYsize;
			}
			mbYpos2 -= partsXYsize;
		}

		//元データは非表示にする
		ImageOrg.SetActive(false);

		//パーツ置き場のエリアサイズセット(２枚分)
		float value = 0;
		value = (partsXYsize * partsXYWidth) / 2.0f;
		// 64*7/2 = 224, and 224 * 1.5 gives 336.
		partsExitArea = value * 1.5f;

		float fPosX = 0f, fPosY = 0f;
		int idex = 0;
		int boardSize = (int)partsXYWidth;
		fPosY = partsXYsize * (boardSize / 2);
		// Recomputes the same positions given to the cell images, in the same order as mbLayout
		// was filled, so each lPos matches its image's localPosition.
		for (i = 0; i < boardSize; i++)
		{
			fPosX = partsXYsize * (boardSize / 2) * -1;
			for (j = 0; j < boardSize; j++)
			{
				mbLayout[idex].lPos = new Vector3(fPosX, fPosY, 0);
				fPosX += partsXYsize;
				idex++;
			}
			fPosY -= partsXYsize;
		}

		//現在の基盤レイアウトから　基盤部分が何個あるか算出
		int x1Min = (int)partsXYWidth - 1, x2Max = 0, y1Min = (int)partsXYWidth - 1, y2Max = 0;

		// Only cells coded exactly 1 widen the bounds. If there are none, the bounds keep their
		// start values, and the sizes come out as 0-6+1 = -5.
		for (i = 0; i < 7; i++)
		{
			for (j = 0; j < 7; j++)
			{
				if (mbBox[i, j] == 1)
				{
					if (j < x1Min)
					{
						x1Min = j;
					}
					if (j > x2Max)
					{
						x2Max = j;
					}
					if (i < y1Min)
					{
						y1Min = i;
					}
					if (i > y2Max)
					{
						y2Max = i;
					}
				}
			}
		}

		// For example, cells coded 1 in columns 1 through 5 give 5-1+1 = 5.
		int mbX = (x2Max - x1Min) + 1;
		int mbY = (y2Max - y1Min) + 1;

		boardXsize = mbX;
		boardYsize = mbY;
	}
	//ゲーム２度目以降でエラー回避処理
	public void setReInitMB()
	{
		int i, j;

		// Reloads the selected doll's layout into the existing 49 entries and images instead of
		// adding new ones. It needs setInitialMotherBoard to have run on this object first.
		int mbLayoutID = GlobalGameData.getPzNowSelectDoll();    //現在設定されてるドールのMB情報を取得

		//設定されたドールパラメーターを使用してMB情報をロードする
		SO_DollBoardParams so_DollBoardParams = GlobalGameData.GetBaseDollParam(mbLayoutID);
		int x1Min = (int)partsXYWidth - 1, x2Max = 0, y1Min = (int)partsXYWidth - 1, y2Max = 0;

		for (i = 0; i < partsXYWidth; i++)
		{
			for (j = 0; j < (int)partsXYWidth; j++)
			{
				mbBox[i, j] = int.Parse(so_DollBoardParams.MBLayout[i].Substring(j, 1));
				ecBox[i, j] = mbBox[i, j];

				int idx = i * (int)partsXYWidth + j;
				layout[idx] = mbBox[i, j];
				orgLayout[idx] = mbBox[i, j];
				mbLayout[idx].layout = mbBox[i, j];

				if (mbBox[i, j] == 1)
				{
					x1Min = Math.Min(x1Min, j);
					x2Max = Math.Max(x2Max, j);
					y1Min = Math.Min(y1Min, i);
					y2Max = Math.Max(y2Max, i);
				}

				// Unlike the first load, cells can switch either way here, so cells with a code
				// other than 0 are made visible and raycast-enabled again.
				if (mbBox[i, j] == 0)
				{
					mbGmBox[i, j].SetActive(false);
					mbGmBox[i, j].GetComponent<Image>().raycastTarget = false;
				}
				else
				{
					mbGmBox[i, j].SetActive(true);
					mbGmBox[i, j].GetComponent<Image>().raycastTarget = true;
				}
			}
		}

		boardXsize = (x2Max - x1Min) + 1;
		boardYsize = (y2Max - y1Min) + 1;
	}
	/// <summary>
	/// 基盤のXサイズ取得
	/// </summary>
	/// <returns></returns>

	public int getMBXsize()
	{
		return boardXsize;
	}
	/// <summary>
	/// 基盤のYサイズ取得
	/// </summary>
	/// <returns></returns>
	public int getMBYsize()
	{
		return boardYsize;
	}
	/// <summary>
	/// パーツのサイズ取得
	/// </summary>
	/// <returns></returns>
	public float getPartsSize()
	{
		return partsXYsize;
	}
	/// <summary>
	/// パーツ置き場のエリアサイズ返却処理
	/// </summary>
	/// <returns></returns>
	public float getPartsExitArea()
	{
		return partsExitArea;
	}
	/// <summary>
	/// 基盤情報設定取得処理
	/// </summary>
	public int getLayoutInfo(int idx)
	{
		// Only indices at or past the end are caught, returning 0, which reads as "no cell".
		if (idx >= mbLayout.Count)
		{
			return 0;
		}

		return mbLayout[idx].layout;
	}
	public int getLayoutInfo2(int xID,int yID)
	{
		int mbsize = 7;
		// Row-major index from column xID and row yID. For example, (xID 3, yID 2) gives 17. There
		// is no range check.
		int idx = yID * mbsize + xID;
		return mbLayout[idx].layout;
	}
	public GameObject getLayoutInfo_partsObj(int idx)
	{
		if (idx >= mbLayout.Count)
		{
			return null;
		}

		return mbLayout[idx].partsObj;
	}
	/// <summary>
	/// 基盤位置情報返却処理
	/// </summary>
	public Vector3 getLayoutPos(int idx)
	{
		// An index at or past the end is only logged; the read below still runs.
		if (idx >= mbLayout.Count)
		{
			Debug.Log("idx is OVER:" + idx + " mbLayout.Count:" + mbLayout.Count);
		}
		return mbLayout[idx].lPos;
	}
	public int getLayoutEcInfo(int xID,int yID)
	{
		// Indexed [row, column], so yID comes first.
		return ecBox[yID, xID];
	}
	/// <summary>
	/// 基盤とのスナップ時の内側のパーツでの値を基盤の基準位置にしたいので一番近い位置に設置する
	/// </summary>
	/// <param name="vpos"></param>
	public int getNearPosition(Vector3 vpos)
	{
		int i;
		int useIdx = -1;
		float saveVal = 10000000;
		float sqrMag = (vpos.x * vpos.x) + (vpos.y * vpos.y);

		for (i = 0; i < mbLayout.Count; i++)
		{
			if (mbLayout[i].layout != 0)	//置かれた基盤の位置情報取得
			{
				//調べた位置と設定位置の距離が小さければ更新する（最終でもっとも近い基盤位置が取得できる）
				float ox = mbLayout[i].lPos.x - vpos.x;
				float oy = mbLayout[i].lPos.y - vpos.y;
				sqrMag = (ox * ox) + (oy * oy);
				if (sqrMag < saveVal)
				{
					saveVal = sqrMag;
					useIdx = i;
				}
			}
		}

		// Reached when no nonzero cell lies within squared distance 10000000 (about 3162 units) of
		// vpos; index 12 is returned.
		if (useIdx == -1)
		{
			Debug.Log("Error!! 当てはまらない！？");
			return 12;
		}
		return useIdx;
	}
	/// <summary>
	/// param becomes the cell code that setEcBoxInfo reads: 4 for the radiating cell, 3 for a part
	/// checked for type 7, and 2 or 3 for parts that get blocked on coloured cells.
	/// </summary>
	public void setLayoutInfo(int idx,int param,int partsID,GameObject obj)
	{
		mbLayout[idx].partsID = partsID;
		mbLayout[idx].idx = idx;
		mbLayout[idx].layout = param;
		mbLayout[idx].partsObj = obj;
	}
	public void removeLayoutInfo(GameObject obj)
	{
		// Matches cells by the part's parameter ID, so every cell holding a part with that ID is
		// set back to 1; partsObj and partsID are left in place.
		int partsID = obj.GetComponent<PartsStatusInfo>().so_PartsParam.id;

		for(int i=0;i<mbLayout.Count;i++)
		{
			//mbLayoutに一致する情報では無い（すでに別パーツが設置されてどかした場合は別パーツが返却される）
			if (mbLayout[i].partsObj!= null && mbLayout[i].partsID == partsID)
			{
				mbLayout[i].layout = 1;
			}
		}
	}
	public void reSetLayoutInfo()
	{
		// Restores only the codes; placed part objects and IDs on each record stay as they are.
		for (int i = 0; i < layout.Count; i++)
		{
			layout[i] = orgLayout[i];
			mbLayout[i].layout = orgLayout[i];
		}
	}
	/// <summary>
	/// 基盤要の色を変える処理
	/// </summary>
	public void setEcBoxInfo()
	{
		// Does nothing unless GlobalUtility.isCheckEcBoxInfo() returns true.
		if (GlobalUtility.isCheckEcBoxInfo() == false)
		{
			return;
		}

		int MBXsize = 7;

		//値を初期化する
		int i, j, k;
		for (i = 0; i < MBXsize; i++)
		{
			for (j = 0; j < MBXsize; j++)
			{
				ecBox[i, j] = mbBox[i, j];

				if (mbGmBox[i, j] != null)
				{
					mbGmBox[i, j].GetComponent<Image>().color = new Color(1f, 1f, 1f, 1.0f);
				}

				Transform textObj = mbGmBox[i, j].transform.Find("Text");

				textObj.gameObject.GetComponent<Text>().text = string.Empty;
			}
		}
		//ラジエーター時のチェック
		for (i = 0; i < MBXsize; i++)
		{
			for (j = 0; j < MBXsize; j++)
			{
				k = i * MBXsize + j;
				// Code 4 marks its own cell and the four orthogonal neighbours as 5. Neighbour
				// indices are clamped to the board; at row 0, l becomes 0, so the cell itself is
				// written again.
				if (getLayoutInfo(k) == 4)
				{
					//中央エリアは色変え
					ecBox[i, j] = 5;
					//周囲も色を変える
					int l = (i - 1) >= 0 ? i - 1 : 0;
					int r = (i + 1) < MBXsize ? i + 1 : MBXsize - 1;
					int t = (j - 1) >= 0 ? j - 1 : 0;
					int b = (j + 1) < MBXsize ? j + 1 : MBXsize - 1;

					ecBox[l, j] = 5;
					ecBox[r, j] = 5;
					ecBox[i, t] = 5;
					ecBox[i, b] = 5;
				}
			}
		}

		//ラジエーターの上下左右に配置してる変換器に対してチェック
		for (i = 0; i < MBXsize; i++)
		{
			for (j = 0; j < MBXsize; j++)
			{
				k = i * MBXsize + j;
				if (getLayoutInfo(k) == 3)
				{
					//パーツ情報取得（参照したのはパーツタイプ）
					PartsStatusInfo psi = mbLayout[k].partsObj.GetComponent<PartsStatusInfo>();
					// A code-3 cell whose part has i_type 7 spreads 5 to its own four neighbours,
					// but only if at least one of those neighbours holds code 4. The chained
					// checks stop at the first match.
					if (psi.so_PartsParam.i_type == 7)	//変換器
					{
						//値を周囲にセット
						int l = (i - 1) >= 0 ? i - 1 : 0;
						int r = (i + 1) < MBXsize ? i + 1 : MBXsize - 1;
						int t = (j - 1) >= 0 ? j - 1 : 0;
						int b = (j + 1) < MBXsize ? j + 1 : MBXsize - 1;

						bool b_me = false;
						if (b_me == false)
						{
							if (getLayoutInfo(l * MBXsize + j) == 4)
							{
								b_me = true;
							}
						}
						if (b_me == false)
						{
							if (getLayoutInfo(r * MBXsize + j) == 4)
							{
								b_me = true;
							}
						}
						if (b_me == false)
						{
							if (getLayoutInfo(i * MBXsize + t) == 4)
							{
								b_me = true;
							}
						}
						if (b_me == false)
						{
							if (getLayoutInfo(i * MBXsize + b) == 4)
							{
								b_me = true;
							}
						}
						if (b_me)
						{
							//しきい値
							ecBox[l, j] = 5;
							ecBox[r, j] = 5;
							ecBox[i, t] = 5;
							ecBox[i, b] = 5;
						}
					}
				}
			}
		}

		GameObject folder_comp = RootObj.GetComponent<PuzzleMenu>().folder_comp;

		//エネルギー置き場にあるパーツを一旦は設置可能にする
		for (i = 0; i < folder_comp.transform.childCount; i++)
		{
			//親
			Transform parent = folder_comp.transform.GetChild(i);

			PartsStatusInfo psi = parent.gameObject.GetComponent<PartsStatusInfo>();
			PartsStatusInfo.ptState ps = psi.getPartsStatus();
			// Parts waiting in folder_comp are reset first, so the blocking pass below starts from
			// the setting state.
			if (psi.typeID != MotherBoardInfo2.mbl_01)
			{
				//エネルギーは設置可能
				if (ps == PartsStatusInfo.ptState.settingEc)
				{
					ps = PartsStatusInfo.ptState.setting;
					psi.setPartsStatus(ps);
					psi.changePartsStatusDisp();
				}
			}
			else
			{
				//中途半端なパーツは設置不可能に見せる
				ps = PartsStatusInfo.ptState.settingEc;
				psi.setPartsStatus(ps);
				psi.changePartsStatusDisp();
			}
		}


		//色変えする所に置かれたパーツは設置出来ないようにする
		for (i = 0; i < MBXsize; i++)
		{
			for (j = 0; j < MBXsize; j++)
			{
				k = i * MBXsize + j;
				// Only parts in the setting state that sit on code 2 or 3 cells marked 5 are
				// switched to settingEc; parts in other states keep them.
				if (getLayoutInfo(k) == 3 || getLayoutInfo(k) == 2)
				{
					if (ecBox[i, j] == 5)	//色変えする所だったら
					{
						PartsStatusInfo psi = mbLayout[k].partsObj.GetComponent<PartsStatusInfo>();
						PartsStatusInfo.ptState ps = psi.getPartsStatus();
						//通常時のみ設置不可にする
						if (ps == PartsStatusInfo.ptState.setting)
						{
							ps = PartsStatusInfo.ptState.settingEc;
							psi.setPartsStatus(ps);
							psi.changePartsStatusDisp();
						}
					}
				}
			}
		}

		//色変えする所は白，しない所はグレーにする
		for (i = 0; i < MBXsize; i++)
		{
			for (j = 0; j < MBXsize; j++)
			{
				if (ecBox[i, j] == 5)
				{
					if (mbGmBox[i, j] != null)
					{
						mbGmBox[i, j].GetComponent<Image>().color = Color.white;
					}
				}
				else
				{
					if (mbGmBox[i, j] != null)
					{
						mbGmBox[i, j].GetComponent<Image>().color = new Color(0.75f, 0.75f, 0.75f, 1.0f);
					}
				}
			}
		}


		// Parts in the temporary folder are set to karioki so their display refreshes. The comment
		// below says Update then returns them to the container.
		if (RootObj.GetComponent<PuzzleMenu>().getKariOki())
		{
			//仮置き場にパーツが置かれたら隠れてるパーツがあるかもしれないので
			//強制のパーツ置き換え処理
			if (RootObj.GetComponent<PuzzleMenu>().folder_temp.transform.childCount > 0)
			{
				Vector3 outVec = Vector3.zero;
				outVec.x = -20f;

				for (i = 0; i < RootObj.GetComponent<PuzzleMenu>().folder_temp.transform.childCount; i++)
				{
					//仮置き状態にして表示を更新する
					//その後のUpdate内の処理でコンテナに正規状態で返却されます
					PartsStatusInfo psi2 = RootObj.GetComponent<PuzzleMenu>().folder_temp.transform.GetChild(i).gameObject.GetComponent<PartsStatusInfo>();
					psi2.setPartsStatus(PartsStatusInfo.ptState.karioki);
					psi2.changePartsStatusDisp();
				}
			}
		}
	}
}

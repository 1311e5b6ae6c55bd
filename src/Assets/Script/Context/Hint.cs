/*
 * Searches the board for one move that lines up blocks of the same type, and periodically flashes
 * pooled marker objects over the cells involved. GetHint clears a found flag and runs
 * checkHintBlocks. That method tries six patterns in a fixed order and stops at the first hit;
 * each finder stores flattened indices row*8+col in hintIdx and sets isGetHint. Moves are one-step
 * swaps, including diagonal ones, and each diagonal move must also pass squareMgr.CanMove, which
 * takes cells coded as 11 + 10*row + col. After SetHint builds the pool, DisplayHint(true) starts
 * a timer that Update uses to call ShowHint every ten seconds, and StopHint hides the markers
 * again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TORLATIA.Lang;

public class Hint : Context {
	/// <summary>
	/// Board cells are read as spots[row*8+col], with yCnt rows and eight columns; standardLocY is
	/// the vertical origin for placing markers.
	/// </summary>
	public SpotManager		spotMgr;
	public SquareManager	squareMgr;
	/// <summary>
	/// Parent transform that each activated marker is attached to before it is positioned locally.
	/// </summary>
	public GameObject		effect;

	/// <summary>
	/// Created with four objects, matching the four cells of the largest (square) hint.
	/// </summary>
	XObjectPool hintPool;
	/// <summary>
	/// Set by the setters and by the two special finders; every loop in checkHintBlocks polls it so
	/// the search ends after the first hint.
	/// </summary>
	bool isGetHint = false;
	/// <summary>
	/// Seconds since the timer started or last fired; -1 means hints are off and Update does
	/// nothing.
	/// </summary>
	float hintCnt = 0;
	/// <summary>
	/// Flattened indices of the last hint found: two entries for special swaps, three for a line,
	/// four for a square. It is left unchanged when a search finds nothing.
	/// </summary>
	int[] hintIdx;

	/// <summary>
	/// Must run before DisplayHint, Update or ShowHint touch hintPool; it ends with
	/// DisplayHint(false), so hints start hidden with the timer disabled.
	/// </summary>
	public void SetHint() {
		var bundle = AssetBundleManager.GetAssetBundle(ASSET_BUNDLE_GAME_EFFECT);
		GameObject hint = bundle.LoadAsset("Hint") as GameObject;
		hintPool = new XObjectPool(hint, 4, "hint");
		DisplayHint(false);
	}

	/// <summary>
	/// True restarts the countdown from 0, so the first marker appears after ten seconds; false
	/// hides every marker and parks the counter at -1.
	/// </summary>
	public void DisplayHint(bool isShow) {
		if (isShow) {
			hintCnt = 0;
		} else {
			hintPool.DeactivateAll();
			hintCnt = -1;
		}
	}

	/// <summary>
	/// At 60 fps hintCnt passes 10 after about 600 frames; it then resets to 0, so markers reappear
	/// every ten seconds until DisplayHint(false).
	/// </summary>
	void Update () {
		if (hintCnt > -1) {
			hintCnt += Time.deltaTime;
			if (hintCnt > 10) {
				hintCnt = 0;
				ShowHint();
			}
		}
	}

	/// <summary>
	/// Relies on hintIdx having been filled by a successful GetHint. Each index passes through
	/// TransferIdxToLoc with width 8, and the result is read as tens = row+1, units = col+1.
	/// Example: 34 gives x=3, y=2, so the marker sits at local (-44, standardLocY-176); cells are
	/// 88 units apart.
	/// </summary>
	void ShowHint() {
		for (int i = 0; i < hintIdx.Length; i++) {
			int idx = TransferIdxToLoc(hintIdx[i], 8);
			int x = (idx % 10) - 1;
			int y = (idx / 10) - 1;
			GameObject obj = hintPool.ActivateObj();
			obj.transform.SetParent(effect.transform);
			obj.transform.localPosition = new Vector3(x*88 - 308, spotMgr.standardLocY - (y*88), 0);
			obj.transform.localScale = new Vector3(1, 1, 1);
		}
		// Each ShowHint call schedules its own timed hide.
		StartCoroutine("StopHint");
	}

	/// <summary>
	/// Waits on the Waitamoment coroutine with 3.0 and then hides every pooled marker, so a flash
	/// lasts as long as that wait.
	/// </summary>
	IEnumerator StopHint() {
		yield return StartCoroutine("Waitamoment", 3.0f);
		hintPool.DeactivateAll();
	}

	/// <summary>
	/// The flag is cleared first, so the return value reflects only this search; the cells are then
	/// read through getHintBlock or shown by ShowHint.
	/// </summary>
	public bool GetHint() {
		isGetHint = false;
		checkHintBlocks();
		return isGetHint;
	}

	/// <summary>
	/// Passes run in priority order: adjacent horizontal pairs, adjacent vertical pairs, horizontal
	/// gaps, vertical gaps, type-8 blocks, styled blocks. Each inner iteration returns once
	/// isGetHint is set, so earlier patterns and cells nearer the top-left win. The find helpers
	/// take (col, row), while the get helpers take (row, col).
	/// </summary>
	public void checkHintBlocks() {
		int horRepeatNum = 0;
		int verRepeatNum = 0;
		bool hasHorHintBlock = false;
		bool hasVerHintBlock = false;
		bool hasSpecialSpot = false;
		bool hasSpecialSpot2 = false;

		for(int i=0; i<spotMgr.yCnt; i++) {
			for(int j=0; j<8; j++) {
				if(isGetHint == true) return;
				horRepeatNum = findHorRepeatBlocks(j, i);
				if(horRepeatNum >= 2) {
					getRepeatHorHintBlocks(i, j);
					// After a pair starting at j yields no hint, the extra increment skips its
					// second cell so the pair is not retried from its right half.
					j++;
				}
			}
		}

		for(int i=0; i<8; i++) {
			for(int j=0; j<spotMgr.yCnt; j++) {
				if(isGetHint == true) return;
				verRepeatNum = findVerRepeatBlocks(i, j);
				if(verRepeatNum >= 2) {
					getRepeatVerHintBlocks(j, i);
					j++;
				}
			}
		}

		for(int k=0; k<spotMgr.yCnt; k++) {
			for(int t=0; t<8; t++) {
				if(isGetHint == true) return;
				// Pass three finds same-type cells two apart in a row with one cell between them.
				hasHorHintBlock = findHorRepeatBlocks2(t, k);
				if(hasHorHintBlock == true) {
					getUnrepeatHorHintBlocks(k, t);
				}
			}
		}

		for(int i=0; i<spotMgr.yCnt; i++) {
			for(int j=0; j<8; j++) {
				if(isGetHint == true) return;
				hasVerHintBlock = findVerRepeatBlocks2(j, i);
				if(hasVerHintBlock == true) {
					getUnrepeatVerHintBlocks(i, j);
				}
			}
		}

		for(int k=0; k<spotMgr.yCnt; k++) {
			for(int t=0; t<8; t++) {
				if(isGetHint == true) return;
				// Pass five handles movable type-8 blocks, which may swap with any movable
				// neighbour below type 9.
				hasSpecialSpot = findSpecialBlock(t, k);
				if(hasSpecialSpot == true) {
					getSpecialHintBlocks(k, t);
				}
			}
		}

		for(int k=0; k<spotMgr.yCnt; k++) {
			for(int t=0; t<8; t++) {
				if(isGetHint == true) return;
				// Pass six handles movable blocks of type 0–7 with style 1–4, swapped with a
				// neighbour of the same kind.
				hasSpecialSpot2 = findSpecialBlock2(t, k);
				if(hasSpecialSpot2 == true) {
					getTwoSpecialHintBlocks(k, t);
				}
			}
		}
	}

	/// <summary>
	/// Stores the moving cell first, then the two cells it would join.
	/// </summary>
	private void setHintBlocks(int row1, int col1, int row2, int col2, int row3, int col3) {
		hintIdx = new int[3];
		hintIdx[0] = row1 * 8 + col1;
		hintIdx[1] = row2 * 8 + col2;
		hintIdx[2] = row3 * 8 + col3;
		isGetHint = true;
	}

	/// <summary>
	/// Stores the moving cell first, then the three cells it completes a 2x2 square with.
	/// </summary>
	private void setHintSquareBlocks(int row1, int col1, int row2, int col2, int row3, int col3, int row4, int col4) {
		hintIdx = new int[4];
		hintIdx[0] = row1 * 8 + col1;
		hintIdx[1] = row2 * 8 + col2;
		hintIdx[2] = row3 * 8 + col3;
		hintIdx[3] = row4 * 8 + col4;
		isGetHint = true;
	}



	/// <summary>
	/// Returns the field itself; null until some search succeeds.
	/// </summary>
	public int[] getHintBlock() {
		return hintIdx;
	}

	/// <summary>
	/// (row2, col2) lies directly above or below one cell of the horizontal pair (row, col)-(row,
	/// col+1), which gives three corners of a 2x2 square. The fourth corner must be movable, and
	/// its filler moves in diagonally from beyond it, checked with squareMgr.CanMove. Example: pair
	/// (4,2)-(4,3) with a match at (3,2) leaves (3,3), so (2,4) must hold the type. Any bound,
	/// mobility or type failure returns false.
	/// </summary>
	private bool getHintSquareBlocks(int row, int col, int row2, int col2, int type) {
		if(row > row2) {
			if(col == col2) {
				if(row-2 < 0 || col+2 >= 8) return false;
				int t = spotMgr.spots[(row-2) * 8 + (col+2)].blockType;
				if(spotMgr.spots[(row-2) * 8 + (col+2)].CanMove() == false) return false;
				if(type == t) {
					if(spotMgr.spots[(row-1) * 8 + col + 1].CanMove() == false) return false;
					if(squareMgr.CanMove(11+10*(row-2) + col+2, 11+10*(row-1) + col + 1) != true) return false;
					setHintSquareBlocks(row-2, col+2, row, col, row, col + 1, row2, col2);
					return true;
				}
			} else {
				// Here the match is above col+1, so the missing corner is (row-1, col) and the
				// filler comes from (row-2, col-1).
				if(row-2 < 0 || col-1 < 0) return false;
				int t = spotMgr.spots[(row-2) * 8 + (col-1)].blockType;
				if(spotMgr.spots[(row-2) * 8 + (col-1)].CanMove() == false) return false;
				if(type == t) {
					if(spotMgr.spots[(row-1) * 8 + col].CanMove() == false) return false;
					if(squareMgr.CanMove(11+10*(row-2) + col-1, 11+10*(row-1) + col) != true) return false;
					setHintSquareBlocks(row-2, col-1, row, col, row, col + 1, row2, col2);
					return true;
				}
			}
		} else {
			// This mirrors the case above for a match below the pair, so the filler sits two rows
			// down.
			if(col == col2) {
				if(row+2 >= spotMgr.yCnt || col+2 >= 8) return false;
				int t = spotMgr.spots[(row+2) * 8 + (col+2)].blockType;
				if(spotMgr.spots[(row+2) * 8 + (col+2)].CanMove() == false) return false;
				if(type == t) {
					if(spotMgr.spots[(row+1) * 8 + col + 1].CanMove() == false) return false;
					if(squareMgr.CanMove(11+10*(row+2) + col+2, 11+10*(row+1) + col + 1) != true) return false;
					setHintSquareBlocks(row+2, col+2, row, col, row, col + 1, row2, col2);
					return true;
				}
			} else {
				if(row+2 >= spotMgr.yCnt || col-1 < 0) return false;
				int t = spotMgr.spots[(row+2) * 8 + (col-1)].blockType;
				if(spotMgr.spots[(row+2) * 8 + (col-1)].CanMove() == false) return false;
				if(type == t) {
					if(spotMgr.spots[(row+1) * 8 + col].CanMove() == false) return false;
					if(squareMgr.CanMove(11+10*(row+2) + col-1, 11+10*(row+1) + col) != true) return false;
					setHintSquareBlocks(row+2, col-1, row, col, row, col + 1, row2, col2);
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Pair at (row, col) and (row, col+1). The order is: a block from the row above moving into
	/// (row, col-1) or (row, col+2), then a same-row block two cells past either end, then the row
	/// below. A move from a column other than the target's needs squareMgr.CanMove; a straight move
	/// needs only both cells movable.
	/// </summary>
	private void getRepeatHorHintBlocks(int row, int col) {
		int type = spotMgr.spots[row*8 + col].blockType;
		//up
		if(row != 0) {
			// Columns col-2..col supply the left end and col+1..col+3 the right end, clamped to
			// the board.
			for(int i=col-2; i<8 && i<col+4; i++) {
				if(i<0) continue;
				int upType = spotMgr.spots[(row-1) * 8 + i].blockType;
				if(type == upType) {
					// A match directly above a pair cell first tries the square pattern; if that
					// fails, it can still act as a diagonal mover into an end cell.
					if(i == col || i == col+1) {
						if(getHintSquareBlocks(row, col, row-1, i, type) == true) return;
						// These bottom-row corner combinations skip the line checks, leaving only
						// the square attempt for them.
						if((row == spotMgr.yCnt - 1 && col == 0 && i == 0) || (row == spotMgr.yCnt - 1 && col == 6 && i == 7)) continue;
					}
					if(spotMgr.spots[(row-1) * 8 + i].CanMove() == false) continue;
					if(i <= col) {
						if(col-1 < 0) continue;
						if(spotMgr.spots[row*8 + col-1].CanMove() == false) continue;
						// Example: pair (5,3)-(5,4) and a match at (4,1) target (5,2) diagonally,
						// so squareMgr.CanMove(52, 63) must hold.
						if(i != col-1 && squareMgr.CanMove(11 + 10*(row-1) + i, 11 + 10*row+(col-1)) != true) continue;
						setHintBlocks(row-1, i, row, col, row, col+1);
						return;
					} else {
						if(col+2 >= 8) continue;
						if(spotMgr.spots[row*8 + col+2].CanMove() == false) continue;
						if(i != col+2 && squareMgr.CanMove(11 + 10*(row-1) + i, 11 + 10*row+(col+2)) != true) continue;
						setHintBlocks(row-1, i, row, col, row, col+1);
						return;
					}
				}
			}
		}

		// A matching block two cells left slides right into (row, col-1), which must be movable.
		if(col-2 >= 0) {
			int type2 = spotMgr.spots[row*8 + (col-2)].blockType;
			if(spotMgr.spots[row*8 + (col-2)].CanMove() == true && type == type2 && spotMgr.spots[row*8 + col-1].CanMove() == true) {
				setHintBlocks(row, col-2, row, col, row, col+1);
				return;
			}
		}

		if(col+3 < 8) {
			int type2 = spotMgr.spots[row*8 + (col+3)].blockType;
			if(spotMgr.spots[row*8 + (col+3)].CanMove() == true && type == type2 && spotMgr.spots[row*8 + col+2].CanMove() == true) {
				setHintBlocks(row, col+3, row, col, row, col+1);
				return;
			}
		}

		//down
		if(row != spotMgr.yCnt-1) {
			// This mirrors the upward scan for the row below; here the corner skips apply to row
			// 0.
			for(int i=col-2; i<8 && i<col+4; i++) {
				if(i<0) continue;
				int upType = spotMgr.spots[(row+1) * 8 + i].blockType;
				if(type == upType) {
					if(i == col || i == col+1) {
						if(getHintSquareBlocks(row, col, row+1, i, type) == true) return;
						if((row == 0 && col == 0 && i == 0) || (row == 0 && col == 6 && i == 7)) continue;
					}
					if(spotMgr.spots[(row+1) * 8 + i].CanMove() == false) continue;
					if(i <= col) {
						if(col-1 < 0) continue;
						if(spotMgr.spots[row*8 + col-1].CanMove() == false) continue;
						if(i != col-1 && squareMgr.CanMove(11 + 10*(row+1) + i, 11 + 10*row+(col-1)) != true) continue;
						setHintBlocks(row+1, i, row, col, row, col+1);
						return;
					} else {
						if(col+2 >= 8) continue;
						if(spotMgr.spots[row*8 + col+2].CanMove() == false) continue;
						if(i != col+2 && squareMgr.CanMove(11 + 10*(row+1) + i, 11 + 10*row+(col+2)) != true) continue;
						setHintBlocks(row+1, i, row, col, row, col+1);
						return;
					}
				}
			}
		}
	}

	/// <summary>
	/// Vertical counterpart for the pair (row, col)-(row+1, col), with targets (row-1, col) and
	/// (row+2, col). Movers come from the left column, then from the same column past either end,
	/// then from the right column. There is no square attempt here.
	/// </summary>
	private void getRepeatVerHintBlocks(int row, int col) {
		int type = spotMgr.spots[row*8 + col].blockType;
		//left
		if(col != 0) {
			for(int i=row-2; i<spotMgr.yCnt && i<row+4; i++) {
				if(i < 0) continue;
				// These column-7 corner combinations are skipped before the cell is read.
				if(col == 7 && row == 0 && i == 0) continue;
				if(col == 7 && row == spotMgr.yCnt-2 && i == spotMgr.yCnt-1) continue;
				int upType = spotMgr.spots[i*8 + col-1].blockType;
				if(spotMgr.spots[i*8 + col-1].CanMove() == false) continue;
				if(type == upType) {
					if(i <= row) {
						if(row-1 < 0) continue;
						if(spotMgr.spots[(row-1) * 8 + col].CanMove() == false) continue;
						if(i != row-1 && squareMgr.CanMove(11 + 10*i + col-1, 11 + 10*(row-1)+col) != true) continue;
						setHintBlocks(i, col-1, row, col, row+1, col);
						return;
					} else {
						if(row+2 >= spotMgr.yCnt) continue;
						if(spotMgr.spots[(row+2) * 8 + col].CanMove() == false) continue;
						if(i != row+2 && squareMgr.CanMove(11 + 10*i + col-1, 11 + 10*(row+2)+col) != true) continue;
						setHintBlocks(i, col-1, row, col, row+1, col);
						return;
					}
				}
			}
		}

		// A same-column block two above slides down into (row-1, col).
		if(row-2 >= 0) {
			int type2 = spotMgr.spots[(row-2)*8 + col].blockType;
			if(spotMgr.spots[(row-2)*8 + col].CanMove() == true && type == type2 && spotMgr.spots[(row-1)*8 + col].CanMove() == true) {
				setHintBlocks(row-2, col, row, col, row+1, col);
				return;
			}
		}

		if(row+3 < spotMgr.yCnt) {
			int type2 = spotMgr.spots[(row+3)*8 + col].blockType;
			if(spotMgr.spots[(row+3)*8 + col].CanMove() == true && type == type2 && spotMgr.spots[(row+2)*8 + col].CanMove() == true) {
				setHintBlocks(row+3, col, row, col, row+1, col);
				return;
			}
		}

		//right
		if(col != 7) {
			for(int i=row-2; i<spotMgr.yCnt && i<row+4; i++) {
				if(i < 0) continue;
				if(col == 0 && row == 0 && i == 0) continue;
				if(col == 0 && row == spotMgr.yCnt-2 && i == spotMgr.yCnt-1) continue;
				int upType = spotMgr.spots[i*8 + col+1].blockType;
				if(spotMgr.spots[i*8 + col+1].CanMove() == false) continue;
				if(type == upType) {
					if(i <= row) {
						if(row-1 < 0) continue;
						if(spotMgr.spots[(row-1) * 8 + col].CanMove() == false) continue;
						if(i != row-1 && squareMgr.CanMove(11 + 10*i + col+1, 11 + 10*(row-1)+col) != true) continue;
						setHintBlocks(i, col+1, row, col, row+1, col);
						return;
					} else {
						if(row+2 >= spotMgr.yCnt) continue;
						if(spotMgr.spots[(row+2) * 8 + col].CanMove() == false) continue;
						if(i != row+2 && squareMgr.CanMove(11 + 10*i + col+1, 11 + 10*(row+2)+col) != true) continue;
						setHintBlocks(i, col+1, row, col, row+1, col);
						return;
					}
				}
			}
		}
	}

	/// <summary>
	/// (row, col) and (row, col+2) share a type; findHorRepeatBlocks2 also keeps col+2 on the
	/// board. The gap (row, col+1) must be movable. For i = 0..2 it checks above, then below, at
	/// column col+i. When i = 1 the block moves straight into the gap; otherwise the move is
	/// diagonal and needs squareMgr.CanMove. Example: gap (3,5) filled from (2,4) checks codes 35
	/// and 46.
	/// </summary>
	private void getUnrepeatHorHintBlocks(int row, int col) {
		int type = spotMgr.spots[row*8 + col].blockType;
		if(spotMgr.spots[row*8 + col+1].CanMove() == true) {
			for(int i=0; i<3; i++) {
				if(row-1 >= 0) {
					int typeUp = spotMgr.spots[(row-1) * 8 + (col+i)].blockType;
					if(spotMgr.spots[(row-1) * 8 + (col+i)].CanMove() == true && type == typeUp) {
						if(i != 1) {
							if(squareMgr.CanMove(11 + 10*(row-1) + (col+i), 11 + 10*row + (col+1)) == true) {
								setHintBlocks(row-1, col+i, row, col, row, col+2);
								return;
							}
						} else {
							setHintBlocks(row-1, col+i, row, col, row, col+2);
							return;
						}
					}
				}
				if(row+1 < spotMgr.yCnt) {
					int typeDown = spotMgr.spots[(row+1) * 8 + (col+i)].blockType;
					if(spotMgr.spots[(row+1) * 8 + (col+i)].CanMove() == true && type == typeDown) {
						if(i != 1) {
							if(squareMgr.CanMove(11 + 10*(row+1) + (col+i), 11 + 10*row + (col+1)) == true) {
								setHintBlocks(row+1, col+i, row, col, row, col+2);
								return;
							}
						} else {
							setHintBlocks(row+1, col+i, row, col, row, col+2);
							return;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Vertical counterpart: (row, col) and (row+2, col) share a type and the gap (row+1, col) must
	/// be movable. Movers come from the left, then the right column at rows row..row+2, and the
	/// middle row moves straight in.
	/// </summary>
	private void getUnrepeatVerHintBlocks(int row, int col) {
		int type = spotMgr.spots[row*8 + col].blockType;
		if(spotMgr.spots[(row+1)*8 + col].CanMove() == true) {
			for(int i=0; i<3; i++) {
				if(col-1 >= 0) {
					int typeUp = spotMgr.spots[(row+i) * 8 + (col-1)].blockType;
					if(spotMgr.spots[(row+i) * 8 + (col-1)].CanMove() == true && type == typeUp) {
						if(i != 1) {
							if(squareMgr.CanMove(11 + 10*(row+i) + (col-1), 11 + 10*(row+1) + col) == true) {
								setHintBlocks(row+i, col-1, row, col, row+2, col);
								return;
							}
						} else {
							setHintBlocks(row+i, col-1, row, col, row+2, col);
							return;
						}
					}
				}
				if(col+1 < 8) {
					int typeDown = spotMgr.spots[(row+i) * 8 + (col+1)].blockType;
					if(spotMgr.spots[(row+i) * 8 + (col+1)].CanMove() == true && type == typeDown) {
						if(i != 1) {
							if(squareMgr.CanMove(11 + 10*(row+i) + (col+1), 11 + 10*(row+1) + col) == true) {
								setHintBlocks(row+i, col+1, row, col, row+2, col);
								return;
							}
						} else {
							setHintBlocks(row+i, col+1, row, col, row+2, col);
							return;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Scans the 3x3 neighbourhood row by row from the top-left, skipping the centre, off-board,
	/// immovable and type 9+ cells. Diagonal neighbours also need squareMgr.CanMove from the
	/// centre. The first fit gives a two-entry hint: the neighbour, then the centre.
	/// </summary>
	private void getSpecialHintBlocks(int row, int col) {
		for(int i=row-1; i<spotMgr.yCnt && i<row+2; i++) {
			for(int j=col-1; j<8 && j<col+2; j++) {
				if(i < 0 || j < 0 || (i == row && j == col)) continue;
				if(spotMgr.spots[i*8 + j].CanMove() == false) continue;
				if(spotMgr.spots[i*8 + j].blockType >= 9) continue;
				if((i == row-1 && j == col-1) || (i == row-1 && j == col+1) || (i == row+1 && j == col-1) || (i == row+1 && j == col+1)) {
					if(squareMgr.CanMove(11 + 10*row + col, 11 + 10*i + j) != true) continue;
				}
				hintIdx = new int[2];
				hintIdx[0] = i*8 + j;
				hintIdx[1] = row*8 + col;
				isGetHint = true;
				return;
			}
		}
	}

	/// <summary>
	/// Same scan, but the neighbour must itself have type 0–7 and style 1–4, like the centre; each
	/// call is logged.
	/// </summary>
	private void getTwoSpecialHintBlocks(int row, int col) {
		Debug.Log("getTwoSpecialHintBlocks : " + row + " / " + col);
		for(int i=row-1; i<spotMgr.yCnt && i<row+2; i++) {
			for(int j=col-1; j<8 && j<col+2; j++) {
				if(i < 0 || j < 0 || (i == row && j == col)) continue;
				if(spotMgr.spots[i*8 + j].CanMove() == false) continue;
				int type = spotMgr.spots[i*8 + j].blockType;
				int style = spotMgr.spots[i*8 + j].blockStyle;
				if(type > -1 && type < 8) {
					if(style > 0 && style < 5) {
						if((i == row-1 && j == col-1) || (i == row-1 && j == col+1) || (i == row+1 && j == col-1) || (i == row+1 && j == col+1)) {
							if(squareMgr.CanMove(11 + 10*row + col, 11 + 10*i + j) != true) continue;
						}
						hintIdx = new int[2];
						hintIdx[0] = i*8 + j;
						hintIdx[1] = row*8 + col;
						isGetHint = true;
						return;
					}
				}
			}
		}
	}

	/// <summary>
	/// Counts equal blockType from (row, col) rightward, capped at five cells and at the edge;
	/// mobility is not checked. Types 9 and above always count 1. Example: types 3,3,3,1 from col 2
	/// give 3.
	/// </summary>
	private int findHorRepeatBlocks(int col, int row) {
		int type = spotMgr.spots[row*8 + col].blockType;
		int retVal = 1;

		if(type >= 9) return retVal;
		for(int i=col+1; i<8 && i<col+5; i++) {
			int findVal = spotMgr.spots[row*8 + i].blockType;
			if(type != findVal) {
				break;
			}
			retVal++;
		}
		return retVal;
	}

	/// <summary>
	/// Same count downward, capped at five cells and at row yCnt-1.
	/// </summary>
	private int findVerRepeatBlocks(int col, int row) {
		int type = spotMgr.spots[row*8 + col].blockType;
		int retVal = 1;

		if(type >= 9) return retVal;
		for(int i=row+1; i<spotMgr.yCnt && i<row+5; i++) {
			int findVal = spotMgr.spots[i*8 + col].blockType;
			if(type != findVal) {
				break;
			}
			retVal++;
		}
		return retVal;
	}

	/// <summary>
	/// True when the cell two to the right has the same type, whatever the middle holds; false near
	/// the right edge or for types 9 and above.
	/// </summary>
	private bool findHorRepeatBlocks2(int col, int row) {
		int type = spotMgr.spots[row*8 + col].blockType;
		if(col+2 >= 8 || type >= 9) return false;
		int type2 = spotMgr.spots[row*8 + (col+2)].blockType;
		if(type != type2) return false;
		return true;
	}

	/// <summary>
	/// True when the cell two rows down has the same type; false within two rows of the bottom or
	/// for types 9 and above.
	/// </summary>
	private bool findVerRepeatBlocks2(int col, int row) {
		int type = spotMgr.spots[row*8 + col].blockType;
		if(row+2 >= spotMgr.yCnt || type >= 9) return false;
		int type2 = spotMgr.spots[(row+2)*8 + col].blockType;
		if(type != type2) return false;
		return true;
	}

	/// <summary>
	/// True only for a movable cell of type 8.
	/// </summary>
	private bool findSpecialBlock(int col, int row) {
		int type = spotMgr.spots[row*8 + col].blockType;
		if(spotMgr.spots[row*8 + col].CanMove() == false) return false;
		else if(type == 8) return true;
		return false;
	}

	/// <summary>
	/// True only for a movable cell of type 0–7 whose style is 1–4.
	/// </summary>
	private bool findSpecialBlock2(int col, int row) {
		int type = spotMgr.spots[row*8 + col].blockType;
		int style = spotMgr.spots[row*8 + col].blockStyle;
		if(spotMgr.spots[row*8 + col].CanMove() == false) return false;
		else if(type > -1 && type < 8) {
			if(style > 0 && style < 5) return true;
		}
		return false;
	}
}

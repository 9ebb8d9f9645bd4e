/*
 * Holds shared game settings: player and pile limits, card-name pieces, a rank table, and enums
 * for touch, card and game-mode status. Card keys join a rank prefix and a suit, e.g. "6_" and
 * "clubs" give "6_clubs".
 */
using UnityEngine;
using System.Collections.Generic;

public class Constants {

    public static int MaxUsers = 4;
    public static int SameCardCount = 4;
		public static int MaxHiddenCount = 3;
		public static int MaxLockedCount = 3;
		public static int MaxOnHandCount = 3;

    /// <summary>
    /// The rank prefixes 6 to 9, a subset of AllCardPrefix.
    /// </summary>
    public static string[] Six2Nine = { "6_", "7_", "8_", "9_"
    }; 
    public static string[] AllCardPrefix = { "6_", "7_","8_","9_","J_","Q_","K_","A_"
    };
    public static string[] CardPostfix = { "spades", "hearts", "diamonds", "clubs"
    };

    public static string[] CardTypes = { "c_l", "c_m", "c_r", "f_l", "f_m", "f_r", "h_l", "h_m", "h_r"
    };
    /// <summary>
    /// Sprite name of the card back; it also appears in CardNames but has no entry in CardOrder.
    /// </summary>
    public static string BGCardName = "backdesign_4";

    public static int TopCardOrder = 10;
    public static int BestCardOrder = 6;
    /// <summary>
    /// Rank value per card, the same for every suit, from 6 up to 14 with J 11, Q 12, K 13 and A
    /// 14; a lookup of a name not listed throws KeyNotFoundException.
    /// </summary>
    public static Dictionary<string, int> CardOrder = new Dictionary<string, int>() {
        {"6_clubs",		6},
        {"6_diamonds",	6},
        {"6_hearts",	6},
        {"6_spades",	6},
        {"7_clubs",		7},
        {"7_diamonds",	7},
        {"7_hearts",	7},
        {"7_spades",	7},
        {"8_clubs",	    8},
        {"8_diamonds",	8},
        {"8_hearts",	8},
        {"8_spades",	8},
        {"9_clubs",		9},
        {"9_diamonds",	9},
        {"9_hearts",	9},
        {"9_spades",	9},
        {"10_clubs",	10},
        {"10_diamonds",	10},
        {"10_hearts",	10},
        {"10_spades",	10},
        {"J_clubs",		11},
        {"J_diamonds",	11},
        {"J_hearts",	11},
        {"J_spades",	11},
        {"Q_clubs",		12},
        {"Q_diamonds",	12},
        {"Q_hearts",	12},
        {"Q_spades",	12},
        {"K_clubs",		13},
        {"K_diamonds",	13},
        {"K_hearts",	13},
        {"K_spades",	13},
        {"A_clubs",	    14},
        {"A_diamonds",	14},
        {"A_hearts",	14},
        {"A_spades",	14}
    };

	/// <summary>
	/// Lists 37 sprite names: the 36 cards plus the back design.
	/// </summary>
	public static string[] CardNames = { "6_clubs", "6_diamonds", "6_hearts", "6_spades", "7_clubs", "7_diamonds", "7_hearts", "7_spades"
		, "8_clubs", "8_diamonds", "8_hearts", "8_spades", "9_clubs", "9_diamonds", "9_hearts", "9_spades", "10_clubs", "10_diamonds", "10_hearts", "10_spades", "A_hearts", "A_clubs", "A_diamonds", "A_spades", "backdesign_4", "J_clubs", "J_diamonds", "J_hearts", "J_spades", "K_clubs", "K_diamonds", "K_hearts", "K_spades"
		, "Q_clubs", "Q_diamonds", "Q_hearts", "Q_spades"
	};
    /// <summary>
    /// In CardController a tap moves NONE to PRESSED at touch Began, then to OnTouch, then back to
    /// NONE when the slide ends.
    /// </summary>
    public enum ETouchStatus{
        NONE        = 0,
        PRESSED     = 1,
        DRAGGED     = 2,
        UP          = 3,
        OnTouch		= 4,
        OnDrag		= 5
    }

    /// <summary>
    /// canMoving rejects any card in the HIDDEN status.
    /// </summary>
    public enum ECardStatus{
        HIDDEN			= 0,
				LOCK				= 1,
        PLAYING         = 2,
    }

    public enum EMode{
    	ONEBOT	=	0,
		THREEBOT	=	1,
    }
}

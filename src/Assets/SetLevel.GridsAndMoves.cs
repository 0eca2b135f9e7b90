/*
 * Holds the per-level tuning table: three rising score thresholds (gridstar1, gridstar2,
 * gridstar3) and a move allowance (moves), all static arrays indexed directly by level number.
 * setGridsAndMoves writes levels 1 through 100 in one pass, and the three getters only read back a
 * slot, so they return meaningful values only after that call has run. Slot 0 is never written
 * here, so level numbers are 1-based.
 */
using UnityEngine;

public partial class SetLevel {
	//Get Grid 1 star for a given level
	public static int getGridStar1 (int level)
	{
		// No range check: the level is used as the raw index, so getGridStar1(3) returns 1000, and
		// a level outside the array throws IndexOutOfRangeException.
		return gridstar1[level];
	}

	//Get Grid 2 stars for a given level
	public static int getGridStar2 (int level)
	{
		// Same direct lookup as getGridStar1; for level 2 this gives 2000, between that level's
		// 900 and 3000.
		return gridstar2[level];
	}

	//Get Grid 3 stars for a given level
	public static int getGridStar3 (int level)
	{
		// Top threshold of the three; for level 1 it is 300, three times that level's one-star
		// value of 100.
		return gridstar3[level];
	}

	/// <summary>
	/// Only assigns and never allocates, so gridstar1, gridstar2, gridstar3 and moves must already
	/// exist with a length of at least 101, or the writes at index 100 throw. Running it again
	/// rewrites the same values.
	/// </summary>
	public static void setGridsAndMoves () {
		// Each level gets four consecutive writes, and in every level the three thresholds
		// strictly rise from one star to three.
		gridstar1[1]=100;
		gridstar2[1]=200;
		gridstar3[1]=300;
		// Level 1 allows 6 moves, the smallest allowance in the table.
		moves[1]=6;

		// Level 2's 900 and level 1's hundreds are the only thresholds that are not whole
		// thousands.
		gridstar1[2]=900;
		gridstar2[2]=2000;
		gridstar3[2]=3000;
		moves[2]=10;

		gridstar1[3]=1000;
		gridstar2[3]=6000;
		gridstar3[3]=9000;
		moves[3]=15;

		gridstar1[4]=10000;
		gridstar2[4]=15000;
		gridstar3[4]=19000;
		moves[4]=20;

		gridstar1[5]=1000;
		gridstar2[5]=5000;
		gridstar3[5]=9000;
		moves[5]=18;

		gridstar1[6]=1000;
		gridstar2[6]=5000;
		gridstar3[6]=9000;
		moves[6]=20;

		gridstar1[7]=1000;
		gridstar2[7]=5000;
		gridstar3[7]=7000;
		moves[7]=25;

		// Level 8 pairs high thresholds, 47000 to 70000, with a 60-move allowance.
		gridstar1[8]=47000;
		gridstar2[8]=60000;
		gridstar3[8]=70000;
		moves[8]=60;

		gridstar1[9]=18000;
		gridstar2[9]=27000;
		gridstar3[9]=34000;
		moves[9]=28;

		gridstar1[10]=20000;
		gridstar2[10]=26000;
		gridstar3[10]=35000;
		moves[10]=30;

		gridstar1[11]=16000;
		gridstar2[11]=20000;
		gridstar3[11]=24000;
		moves[11]=20;

		gridstar1[12]=35000;
		gridstar2[12]=50000;
		gridstar3[12]=60000;
		moves[12]=45;

		gridstar1[13]=1000;
		gridstar2[13]=5000;
		gridstar3[13]=18000;
		moves[13]=40;

		// Level 14 has the highest one-star threshold in the table, 65000, with only 35 moves.
		gridstar1[14]=65000;
		gridstar2[14]=85000;
		gridstar3[14]=90000;
		moves[14]=35;

		gridstar1[15]=40000;
		gridstar2[15]=50000;
		gridstar3[15]=60000;
		moves[15]=32;

		gridstar1[16]=35000;
		gridstar2[16]=40000;
		gridstar3[16]=50000;
		moves[16]=23;

		gridstar1[17]=1000;
		gridstar2[17]=3000;
		gridstar3[17]=7000;
		moves[17]=15;

		// Level 18 sets the highest three-star threshold of any level, 100000.
		gridstar1[18]=60000;
		gridstar2[18]=88000;
		gridstar3[18]=100000;
		moves[18]=35;

		gridstar1[19]=2000;
		gridstar2[19]=8000;
		gridstar3[19]=15000;
		moves[19]=24;

		gridstar1[20]=30000;
		gridstar2[20]=34000;
		gridstar3[20]=55000;
		moves[20]=35;

		// From level 21 on, the one-star threshold is 5000 for every level except 37.
		gridstar1[21]=5000;
		gridstar2[21]=40000;
		gridstar3[21]=50000;
		moves[21]=40;

		gridstar1[22]=5000;
		gridstar2[22]=40000;
		gridstar3[22]=50000;
		moves[22]=30;

		gridstar1[23]=5000;
		gridstar2[23]=40000;
		gridstar3[23]=50000;
		moves[23]=24;

		gridstar1[24]=5000;
		gridstar2[24]=20000;
		gridstar3[24]=30000;
		moves[24]=26;

		gridstar1[25]=5000;
		gridstar2[25]=20000;
		gridstar3[25]=30000;
		moves[25]=45;

		gridstar1[26]=5000;
		gridstar2[26]=20000;
		gridstar3[26]=30000;
		moves[26]=31;

		gridstar1[27]=5000;
		gridstar2[27]=20000;
		gridstar3[27]=30000;
		moves[27]=30;

		gridstar1[28]=5000;
		gridstar2[28]=20000;
		gridstar3[28]=30000;
		moves[28]=37;

		gridstar1[29]=5000;
		gridstar2[29]=20000;
		gridstar3[29]=30000;
		moves[29]=45;

		// Level 30 allows 65 moves, the largest allowance of any level.
		gridstar1[30]=5000;
		gridstar2[30]=40000;
		gridstar3[30]=65000;
		moves[30]=65;

		gridstar1[31]=5000;
		gridstar2[31]=20000;
		gridstar3[31]=30000;
		moves[31]=32;

		gridstar1[32]=5000;
		gridstar2[32]=40000;
		gridstar3[32]=65000;
		moves[32]=40;

		gridstar1[33]=5000;
		gridstar2[33]=20000;
		gridstar3[33]=30000;
		moves[33]=19;

		gridstar1[34]=5000;
		gridstar2[34]=40000;
		gridstar3[34]=65000;
		moves[34]=40;

		gridstar1[35]=5000;
		gridstar2[35]=40000;
		gridstar3[35]=65000;
		moves[35]=29;

		gridstar1[36]=5000;
		gridstar2[36]=20000;
		gridstar3[36]=30000;
		moves[36]=29;

		// Level 37 is the only level after 20 whose one-star value is not 5000; it uses 6000 and
		// has a narrow 10000 to 12000 step between two and three stars.
		gridstar1[37]=6000;
		gridstar2[37]=10000;
		gridstar3[37]=12000;
		moves[37]=30;

		gridstar1[38]=5000;
		gridstar2[38]=20000;
		gridstar3[38]=30000;
		moves[38]=35;

		gridstar1[39]=5000;
		gridstar2[39]=20000;
		gridstar3[39]=30000;
		moves[39]=26;

		gridstar1[40]=5000;
		gridstar2[40]=45000;
		gridstar3[40]=65000;
		moves[40]=40;

		gridstar1[41]=5000;
		gridstar2[41]=30000;
		gridstar3[41]=40000;
		moves[41]=45;

		gridstar1[42]=5000;
		gridstar2[42]=20000;
		gridstar3[42]=30000;
		moves[42]=26;

		gridstar1[43]=5000;
		gridstar2[43]=20000;
		gridstar3[43]=30000;
		moves[43]=25;

		gridstar1[44]=5000;
		gridstar2[44]=20000;
		gridstar3[44]=30000;
		moves[44]=40;

		gridstar1[45]=5000;
		gridstar2[45]=20000;
		gridstar3[45]=30000;
		moves[45]=28;

		gridstar1[46]=5000;
		gridstar2[46]=20000;
		gridstar3[46]=30000;
		moves[46]=30;

		gridstar1[47]=5000;
		gridstar2[47]=20000;
		gridstar3[47]=30000;
		moves[47]=26;

		gridstar1[48]=5000;
		gridstar2[48]=20000;
		gridstar3[48]=30000;
		moves[48]=32;

		gridstar1[49]=5000;
		gridstar2[49]=20000;
		gridstar3[49]=30000;
		moves[49]=25;

		gridstar1[50]=5000;
		gridstar2[50]=30000;
		gridstar3[50]=40000;
		moves[50]=28;

		gridstar1[51]=5000;
		gridstar2[51]=20000;
		gridstar3[51]=30000;
		moves[51]=36;

		gridstar1[52]=5000;
		gridstar2[52]=20000;
		gridstar3[52]=30000;
		moves[52]=33;

		gridstar1[53]=5000;
		gridstar2[53]=20000;
		gridstar3[53]=30000;
		moves[53]=37;

		gridstar1[54]=5000;
		gridstar2[54]=20000;
		gridstar3[54]=30000;
		moves[54]=34;

		gridstar1[55]=5000;
		gridstar2[55]=20000;
		gridstar3[55]=30000;
		moves[55]=36;

		gridstar1[56]=5000;
		gridstar2[56]=30000;
		gridstar3[56]=40000;
		moves[56]=35;

		gridstar1[57]=5000;
		gridstar2[57]=30000;
		gridstar3[57]=40000;
		moves[57]=34;

		gridstar1[58]=5000;
		gridstar2[58]=30000;
		gridstar3[58]=40000;
		moves[58]=31;

		gridstar1[59]=5000;
		gridstar2[59]=20000;
		gridstar3[59]=30000;
		moves[59]=40;

		gridstar1[60]=5000;
		gridstar2[60]=20000;
		gridstar3[60]=30000;
		moves[60]=26;

		// Levels 61 through 100 all share 5000, 30000 and 40000, so only the moves line differs
		// between them.
		gridstar1[61]=5000;
		gridstar2[61]=30000;
		gridstar3[61]=40000;
		moves[61]=25;

		gridstar1[62]=5000;
		gridstar2[62]=30000;
		gridstar3[62]=40000;
		moves[62]=28;

		gridstar1[63]=5000;
		gridstar2[63]=30000;
		gridstar3[63]=40000;
		moves[63]=20;

		gridstar1[64]=5000;
		gridstar2[64]=30000;
		gridstar3[64]=40000;
		moves[64]=20;

		gridstar1[65]=5000;
		gridstar2[65]=30000;
		gridstar3[65]=40000;
		moves[65]=24;

		gridstar1[66]=5000;
		gridstar2[66]=30000;
		gridstar3[66]=40000;
		moves[66]=32;

		gridstar1[67]=5000;
		gridstar2[67]=30000;
		gridstar3[67]=40000;
		moves[67]=26;

		gridstar1[68]=5000;
		gridstar2[68]=30000;
		gridstar3[68]=40000;
		moves[68]=35;

		gridstar1[69]=5000;
		gridstar2[69]=30000;
		gridstar3[69]=40000;
		moves[69]=26;

		gridstar1[70]=5000;
		gridstar2[70]=30000;
		gridstar3[70]=40000;
		moves[70]=30;

		gridstar1[71]=5000;
		gridstar2[71]=30000;
		gridstar3[71]=40000;
		moves[71]=34;

		gridstar1[72]=5000;
		gridstar2[72]=30000;
		gridstar3[72]=40000;
		// Levels 63, 64 and 72 allow 20 moves, the fewest among levels 61 to 100.
		moves[72]=20;

		gridstar1[73]=5000;
		gridstar2[73]=30000;
		gridstar3[73]=40000;
		moves[73]=25;

		gridstar1[74]=5000;
		gridstar2[74]=30000;
		gridstar3[74]=40000;
		moves[74]=34;

		gridstar1[75]=5000;
		gridstar2[75]=30000;
		gridstar3[75]=40000;
		moves[75]=27;

		gridstar1[76]=5000;
		gridstar2[76]=30000;
		gridstar3[76]=40000;
		moves[76]=23;

		gridstar1[77]=5000;
		gridstar2[77]=30000;
		gridstar3[77]=40000;
		moves[77]=23;

		gridstar1[78]=5000;
		gridstar2[78]=30000;
		gridstar3[78]=40000;
		moves[78]=37;

		gridstar1[79]=5000;
		gridstar2[79]=30000;
		gridstar3[79]=40000;
		moves[79]=32;

		gridstar1[80]=5000;
		gridstar2[80]=30000;
		gridstar3[80]=40000;
		moves[80]=31;

		gridstar1[81]=5000;
		gridstar2[81]=30000;
		gridstar3[81]=40000;
		moves[81]=36;

		gridstar1[82]=5000;
		gridstar2[82]=30000;
		gridstar3[82]=40000;
		moves[82]=37;

		gridstar1[83]=5000;
		gridstar2[83]=30000;
		gridstar3[83]=40000;
		moves[83]=31;

		gridstar1[84]=5000;
		gridstar2[84]=30000;
		gridstar3[84]=40000;
		moves[84]=25;

		gridstar1[85]=5000;
		gridstar2[85]=30000;
		gridstar3[85]=40000;
		moves[85]=29;

		gridstar1[86]=5000;
		gridstar2[86]=30000;
		gridstar3[86]=40000;
		moves[86]=26;

		gridstar1[87]=5000;
		gridstar2[87]=30000;
		gridstar3[87]=40000;
		moves[87]=32;

		gridstar1[88]=5000;
		gridstar2[88]=30000;
		gridstar3[88]=40000;
		moves[88]=27;

		gridstar1[89]=5000;
		gridstar2[89]=30000;
		gridstar3[89]=40000;
		moves[89]=36;

		gridstar1[90]=5000;
		gridstar2[90]=30000;
		gridstar3[90]=40000;
		moves[90]=37;

		gridstar1[91]=5000;
		gridstar2[91]=30000;
		gridstar3[91]=40000;
		moves[91]=34;

		gridstar1[92]=5000;
		gridstar2[92]=30000;
		gridstar3[92]=40000;
		moves[92]=28;

		gridstar1[93]=5000;
		gridstar2[93]=30000;
		gridstar3[93]=40000;
		moves[93]=25;

		gridstar1[94]=5000;
		gridstar2[94]=30000;
		gridstar3[94]=40000;
		moves[94]=26;

		gridstar1[95]=5000;
		gridstar2[95]=30000;
		gridstar3[95]=40000;
		moves[95]=24;

		gridstar1[96]=5000;
		gridstar2[96]=30000;
		gridstar3[96]=40000;
		moves[96]=23;

		gridstar1[97]=5000;
		gridstar2[97]=30000;
		gridstar3[97]=40000;
		moves[97]=34;

		gridstar1[98]=5000;
		gridstar2[98]=30000;
		gridstar3[98]=40000;
		moves[98]=34;

		gridstar1[99]=5000;
		gridstar2[99]=30000;
		gridstar3[99]=40000;
		moves[99]=31;

		// Level 100 is the last slot written, which sets the minimum array length of 101.
		gridstar1[100]=5000;
		gridstar2[100]=30000;
		gridstar3[100]=40000;
		moves[100]=34;	
	}
}

// The value is the number of cells on each side of the board.
public enum eGRID_TYPE : int
{
	GRID_3X3 = 3,
	GRID_4X4 = 4,
	GRID_5X5 = 5,
	GRID_6X6 = 6,
	GRID_7X7 = 7,
	GRID_8X8 = 8,
}

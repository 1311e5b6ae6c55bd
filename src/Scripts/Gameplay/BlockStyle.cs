// blockStyle of a block: 0 plain, 1-4 special, 5 marked, 6 random box
public enum BlockStyle {
	Plane = 0
}

// square obstacle type: 0-3 static, above 3 the sprite follows the direction
public enum BurstType {
	Vanishing = 3
}

// blockType of a block (-1 none, 0-7 colours, 8 gold, 9 crayon);
// the same enum also names the bombType (0 bomb, 1 jelly bomb) and the instrumentType (0 none, 1 drum, 2 flute, 3 string)
public enum BlockType {
	None = -1,
	Screw = 0,
	Thumbtack = 1,
	PaperClip = 2,
	Sharp = 3,
	Needle = 4,
	PushPin = 5,
	Nipper = 6,
	Bolt = 7,
	Brake = 8,
	Crayon = 9,

	/// <summary>
	/// Bomb equals Screw and JellyBomb equals Thumbtack, so the field read decides the meaning.
	/// </summary>
	Bomb = 0,
	JellyBomb = 1,

	NoInstrument = 0,
	Drum = 1,
	Flute = 2,
	String = 3
}

// flag of Block.Change: 0 normal swap, 1 special, 2 bomb
public enum ChangeType {
	/// <summary>
	/// The values are the numeric flags listed above, so keep them matching.
	/// </summary>
	Normal = 0,
	Special = 1,
	Boom = 2
}

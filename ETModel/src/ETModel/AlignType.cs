/*
 * Horizontal alignment options stored as a byte: Left=0, Center=1, Right=2.
 */
namespace ETModel
{
	public enum AlignType: byte
	{
		Left,
        Center,
        Right,
	}
}

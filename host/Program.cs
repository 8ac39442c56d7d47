// The start: does Unity's part for this game (see README).
public static class Program
{
	public static void Main(string[] args)
	{
	}
}

/*
 * Mutable two-item pair. It is a class, so it compares by reference and not by its items.
 */
namespace DalsaBex
{
	public class Tuple<T1, T2>
	{
		public T1 Item1 { get; set; }
		public T2 Item2 { get; set; }
		public Tuple() {}

		public Tuple(T1 item1, T2 item2) : this()
		{
			this.Item1 = item1;
			this.Item2 = item2;
		}
	}
}

/*
 * Holds one member of a group item: its ListId and quantity.
 */
namespace DalbeVik.ValueObjects
{
	public class QuickbooksGroupLineItem
	{
		public string ListId;
		public decimal Quantity;
	}
}

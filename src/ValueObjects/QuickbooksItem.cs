/*
 * Describes an item by name, ListId, sales description and price, tagged as group, plain item or
 * subtotal; group items list their members' ListIds and quantities in GroupLineItems.
 */
using System.Collections.Generic;

namespace DalbeVik.ValueObjects
{
	public class QuickbooksItem
	{
		public enum ItemType
		{
			Group,
			Item,
			Subtotal,
		}

		public List<QuickbooksGroupLineItem> GroupLineItems { get; } = new List<QuickbooksGroupLineItem>();
		public string Name { get; set; }
		public string FullName { get; set; }
		public string ListId { get; set; }
		public ItemType Type { get; set; }
		public string SalesDescription { get; set; }
		public decimal SalesPrice { get; set; }

		public bool IsGroupItem()
		{
			return Type == ItemType.Group;
		}

		public bool IsItemType()
		{
			return Type == ItemType.Item;
		}

		public bool IsSubtotalType()
		{
			return Type == ItemType.Subtotal;
		}
	}
}

/*
 * Maps a 16-bit product number to a name and description, and builds an Unknown entry for numbers
 * not in the table.
 */
using System.Collections.Generic;

/// <summary>
/// Names and descriptions of the products this editor knows, by full product number (client &lt;&lt; 8 | product).
/// </summary>
public class sysinfo
{
	public enum prod : ushort
	{
		LBC_CANIO = 0x00AC,
		VOC = 0x00B1,
		LBC_CANIO_SPEC1 = 0x00E5,
		LBC_CANIO_SPEC3 = 0x00E7,
	}

	public class prod_info
	{
		public string Name { get; set; }
		public string Description { get; set; }

		public prod_info(string Name, string Description)
		{
			this.Name = Name;
			this.Description = Description;
		}
	}

	/// <summary>
	/// Private and static, so every instance reads the same table.
	/// </summary>
	private static readonly Dictionary<prod, prod_info> products = new Dictionary<prod, prod_info>()
	{
		{ prod.LBC_CANIO, new prod_info("BRANELOR-LBC-CANIO", "BRANELOR LBC CAN Input/Output Controller") },
		{ prod.VOC, new prod_info("BRANELOR-VOC", "BRANELOR Video Overlay Controller") },
		{ prod.LBC_CANIO_SPEC1, new prod_info("BRANELOR-LBC-CANIO-SPEC1", "BRANELOR LBC CAN Input/Output Controller SPEC1") },
		{ prod.LBC_CANIO_SPEC3, new prod_info("BRANELOR-LBC-CANIO-SPEC3", "BRANELOR LBC CAN Input/Output Controller SPEC3") },
	};

	public prod_info get_prod(prod product)
	{
		prod_info info;
		if (products.TryGetValue(product, out info)) return info;
		// An unlisted number gets a four-digit hex name: 0x0102 gives Unknown (0102).
		string id = ((ushort)product).ToString("X4");
		return new prod_info("Unknown (" + id + ")", "Unknown product 0x" + id);
	}

	public prod_info get_prod(byte client, byte product)
	{
		// The client goes in the high byte and the product in the low byte. Client 0 with product
		// 0xAC gives 0x00AC, the LBC_CANIO entry; client 1 with product 2 gives 0x0102.
		return get_prod((prod)(ushort)((client << 8) | product));
	}
}

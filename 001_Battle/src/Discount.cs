/*
 * Holds one sale setting as plain public fields: the purchase item it applies to, the granted
 * asset, validity-period strings and audit fields.
 */
using UnityEngine;

public class Discount
{
	public int purchase_discount_id;
	public int purchase_item_data_id;
	public string name;
	public int asset_type_id;
	public int asset_id;
	public int asset_count;
	public string effective_from;
	public string effective_to;
	public string created_time;
	public int created_admin_id;
	public string updated_time;
	public int updated_admin_id;

}

using UnityEngine;
/// <summary>
///  这个类是用来缓存和检查用户购买时的所有的数据
///  
///  字段说明：
///     1. title	商品的名称
///     2. body	商品的描述
/// 	3. price	商品的价格
/// 	4. amount	倍增的Glod, Diamond ,PK
/// </summary>
public class Goods : MonoBehaviour
{
	public UILabel title;
	public UILabel body;
	public UILabel price;
	public GameObject btnBuy;
	
	/// <summary>
	///  if this value is true, this mean this goods is use to buy glod,
	///  otherwise, this mean this goods is use to buy diamond.
	/// </summary>
	public bool payGlod = true;
	
	/// <summary>
	///  this is identification of this goods.
	/// </summary>
	public int hashId = 1;
	
	/// <summary>
	///  How many currency you goting.
	/// </summary>
	public int amount = 1;
	
	/// <summary>
	///  How many diamond you should pay.
	/// </summary>
	public int payPrice = 100;
}

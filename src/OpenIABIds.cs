/// <summary>
/// Store product id strings held as constants; names and values differ in form, for example
/// diamonds60 holds "60diamonds" and double_xp holds "doubleexp", so match store ids against the
/// values, not the constant names.
/// </summary>
public static class OpenIABIds {
	public const string diamonds12000 = "12000diamonds";
	public const string diamonds150 = "150diamonds";
	public const string diamonds230 = "230diamonds";
	public const string diamonds3500 = "3500diamonds";
	public const string diamonds500 = "500diamonds";
	public const string diamonds60 = "60diamonds";
	public const string diamonds800 = "800diamonds";
	public const string giftpack1 = "giftpack1";
	public const string giftpack2 = "giftpack2";
	public const string giftpack3 = "giftpack3";
	public const string double_coins = "double_coins";
	public const string double_xp = "doubleexp";
}

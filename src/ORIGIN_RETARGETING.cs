/// <summary>
/// Where a product was opened from; sent with each retargeting record.
/// </summary>
public enum ORIGIN_RETARGETING {
	App_Ofertas
}

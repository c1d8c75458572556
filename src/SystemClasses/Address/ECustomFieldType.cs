/*
 * Custom field kinds whose names contain the dotted capital İ, so parsing by name needs that exact
 * spelling.
 */
namespace SMSCenter.SystemClasses.Address
{
	public enum ECustomFieldType
	{
		METİN=1,
		SAYI=2,
		TARİH=3,
	}
}

/*
 * How an import treats new and existing records; the plain modes use 1 to 3 and the list-scoped
 * modes use 10 to 14.
 */
using System.Xml.Serialization;

namespace SMSCenter.DbJobCommander.DbJobEnums
{
	public enum EDbJobDetailImportType
	{
		NullValue = 0,
		OnlyCreateNew = 1,
		CreateNewAndUpdateIfExist = 2,
		OnlyUpdateIfExist = 3,
        OnlyCreate = 10,
		InListOnlyCreateNew = 11,
		InListCreateNewUpdateIfExist = 12,
		InAddressListOnlyCreateNew = 13,
		InAddressListCreateNewUpdateAndMergeIfExist = 14,
	}
}

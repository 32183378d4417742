/*
 * Fetches one special item from the path "api/item/", parsing the body as a single SpecialItem
 * object.
 */
using Networking;
using Networking.Attributes;
using Newtonsoft.Json;
using System;

[Path("api/item/")]
public class GetSpecialItemFromIdRequest : RequestBase<GetSpecialItemFromIdRequest.PostObject, GetSpecialItemFromIdRequest.ResponceObject>
{
	public override bool IsAuthorize => true;

	public override ResponceObject DeserializeDataToResponseObject => new ResponceObject
	{ specialItem = JsonConvert.DeserializeObject<SpecialItem>(Data) };

	[Serializable]
	public class PostObject
	{
	}

	[Serializable]
	public class ResponceObject
	{
		public SpecialItem specialItem;
	}
}

/// <summary>
/// Shared by this request and GetSpecialItemStoreListRequest. ownerStatus and useStatus are plain
/// integers whose values are not interpreted in this code, and price is a whole number.
/// </summary>
[Serializable]
public class SpecialItem
{
	public int id;
	public string name;
	public string overview;
	public int iconId;
	public string iconUrl;
	public int price;
	public int ownerStatus;
	public int useStatus;
}

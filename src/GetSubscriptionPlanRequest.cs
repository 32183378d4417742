/*
 * Fetches plans from a body that is an object with a data array. PlanResponseData unwraps it, so
 * ResponceObject.plans holds the array itself rather than the wrapper.
 */
using Networking;
using Networking.Attributes;
using Newtonsoft.Json;
using System;

[Path("api/plan")]
public class GetSubscriptionPlanRequest : RequestBase<GetSubscriptionPlanRequest.PostObject, GetSubscriptionPlanRequest.ResponceObject>
{
    public override bool IsAuthorize => true;

    public override ResponceObject DeserializeDataToResponseObject => new ResponceObject { plans = JsonConvert.DeserializeObject<PlanResponseData>(Data).data };

    [Serializable]
    public class PostObject
    {
    }

    [Serializable]
    public class ResponceObject
    {
        public Plan[] plans;
    }
}

/// <summary>
/// Same type as SubscriptionInfo.plan. ios and android are kept as plain strings, and deleteFlg is
/// an integer that is passed through without any filtering on it in this code.
/// </summary>
public class Plan
{
	/// <summary>プランID</summary>
	public int id;

	/// <summary>プラン名</summary>
	public string name;

	/// <summary>プランの説明</summary>
	public string description;

	/// <summary>金額</summary>
	public int price;

	/// <summary>iOS向け商品ID</summary>
	public string ios;

	/// <summary>Android向け商品ID</summary>
	public string android;

	/// <summary>ソフトデリートフラグ</summary>
	public int deleteFlg;
}

[Serializable]
public class PlanResponseData
{
	public Plan[] data;
}

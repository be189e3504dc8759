/*
 * Holds the data for a contact's subscription form: the lists, campaigns and articles read for
 * display, and the list, campaign and article IDs to store. The XmlElement attributes make each
 * collection serialize as repeated elements named list, campaign, article, listID, campaignID or
 * articleID, with no wrapping element. Merge folds a second set of stored IDs into this one,
 * handling each ID kind in turn.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using SolriVan.Shared.iService.Database;
using static SolriVan.Shared.iService.Database.Procedures;
using Sample;
using String = SolriVan.String;

namespace SolriVan.Shared.iService.Objects.MyAccount
{
    /// <summary>
    /// The subscription form's data: what the contact currently has (get) and what to store (set).
    /// </summary>
    public class FormSubscription
	{
		public		MyAccountGetSubscriptionsResult		get = new MyAccountGetSubscriptionsResult();
		public		MyAccountSetSubscriptionsParameter	set = new MyAccountSetSubscriptionsParameter();
        public		Contact                             contact;
	}
	public class MyAccountGetSubscriptionsResult
	{
		[XmlElement(IsNullable = false, ElementName = "list")]
		public		List<MyAccountSubscriptionList>			lists = new List<MyAccountSubscriptionList>();
		[XmlElement(IsNullable = false, ElementName = "campaign")]
		public	List<MyAccountSubscriptionList>		campaigns = new List<MyAccountSubscriptionList>();
		[XmlElement(IsNullable = false, ElementName = "article")]
		public	List<MyAccountSubscribedArticleList>	articles = new List<MyAccountSubscribedArticleList>();
	}
	public class MyAccountSubscriptionList
	{
		public		string	listID;
		public		string	name;
		public		string	description;
		public		bool	isOnList;
		public		string	formFieldID;
	}
	public class MyAccountSubscribedArticleList
	{
		public		string	articleID;
		public		string	topicName;
		public		string	subject;
		public		string	formFieldID;
	}
	public class MyAccountSetSubscriptionsParameter
	{
		[XmlElement(IsNullable = false, ElementName = "listID")]
		public		List<string>		listIDs = new List<string>();
		[XmlElement(IsNullable = false, ElementName = "campaignID")]
		public		List<string>	campaignIDs = new List<string>();
		[XmlElement(IsNullable = false, ElementName = "articleID")]
		public		List<string>	articleIDs = new List<string>();
		/// <summary>
		/// Unions each ID list with the other parameter's list. A null other adds nothing. The
		/// StringSet removes duplicates, and the resulting order comes from StringSet.Items rather
		/// than the original list order.
		/// </summary>
		public bool Merge(MyAccountSetSubscriptionsParameter other, IError ierror, Context caller)
		{
			// The context is built before the try block so the catch can hand it to
			// ExceptionError, labelled with nameMerge.
			Context context = new Context(caller, ref nameMerge);	try {

			other = String.NotNull(other);

			StringSet set;

			// For example, listIDs "1","2" merged with "2","3" gives "1","2","3". Each ID appears
			// once, in the order StringSet.Items yields.
			set = new StringSet(listIDs.ToArray());
			// Each list taken from other also goes through String.NotNull, so a null list inside
			// other is handled the same way as a null other.
			set.Add(String.NotNull(other.listIDs).ToArray());
			listIDs = new List<string>(set.Items);

			set = new StringSet(campaignIDs.ToArray());
			set.Add(String.NotNull(other.campaignIDs).ToArray());
			campaignIDs = new List<string>(set.Items);

			set = new StringSet(articleIDs.ToArray());
			set.Add(String.NotNull(other.articleIDs).ToArray());
			articleIDs = new List<string>(set.Items);

		// An exception from any step is reported through ierror, and that call's result becomes
		// Merge's result.
		return true; } catch (Exception e) { return ierror.ExceptionError(context, e); }
		} static string nameMerge = "MyAccountSetSubscriptionsParameter.Merge";
	}
}

/*
 * Keeps a per-instance cache of filter definitions read through stored procedures. Refresh loads
 * each filter's ID, name, group flag and segment once, into an ID set and three tables keyed by
 * filter ID. LookForFilter adds full Filter objects to _filters the first time each one is asked
 * for. Methods that read the tables call Refresh first, and FilterNameCompare relies on the
 * sorters having done so. CreateFilter and Delete write to the database and then patch the same
 * set, tables, object list and the owning segment's name map, so the cache stays in step without a
 * reload. The static validators and the nested list builders reach the cache through
 * context.tenant.filters.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;
using System.Xml.Serialization;

using SolriVan.Shared.iService.Database;
using Sample;
using Array = System.Array;

namespace SolriVan.Shared.iService.Objects
{
	public class Filters
	{
		/// <summary>
		/// Each of these names is passed by ref to the new Context of the method it names.
		/// </summary>
		[XmlIgnore]
		private static string nameRefresh =
			"Filters.Refresh";

		[XmlIgnore]
		private static string nameLoadFilter =
			"Filters.LoadFilter";

		[XmlIgnore]
		private static string nameLookForFilter =
			"Filters.LookForFilter";

		[XmlIgnore]
		private static string nameValidateFilterID =
			"Filters.ValidateFilterID";

		[XmlIgnore]
		private static string nameValidateFilterIDGet =
			"Filters.ValidateFilterIDGet";

		[XmlIgnore]
		private static string nameValidateUniqueName =
			"Filters.ValidateUniqueName";

		[XmlIgnore]
		private static string nameGetFilterName =
			"Filters.GetFilterName";

		[XmlIgnore]
		private static string nameGetFilterSegmentID =
			"Filters.GetFilterSegmentID";

		[XmlIgnore]
		private static string nameGetFilterIsGroup =
			"Filters.GetFilterIsGroup";

		[XmlIgnore]
		private static string nameFiltersIDSortedEither =
			"Filters.FiltersIDSortedEither";

		[XmlIgnore]
		private static string nameFiltersIDSorted =
			"Filters.FiltersIDSorted";

		[XmlIgnore]
		private static string nameCreateFilter =
			"Filters.CreateFilter";

		[XmlIgnore]
		private static string nameThatReference =
			"Filters.ThatReference";

		[XmlIgnore]
		private static string nameDelete =
			"Filters.Delete";

		/// <summary>
		/// Stays null until Refresh has read the whole list, and a non-null value makes later
		/// Refresh calls return at once. Nothing in this class sets it back to null. CreateFilter
		/// and Delete add and remove IDs in place.
		/// </summary>
		public StringSet _filterIDs;
		/// <summary>
		/// Tables keyed by filter ID, written row by row in Refresh and patched by CreateFilter and
		/// Delete. KeysOfItem on the segment table finds the filters of one segment.
		/// </summary>
		public StringTable<string> _filterSegmentIDForID = new StringTable<string>();
		public StringTable<string> _filterNameForID = new StringTable<string>();
		public StringTable<bool> _filterIsGroupForID = new StringTable<bool>();
		/// <summary>
		/// Full Filter objects, added by CreateFilter and by LookForFilter only after both of its
		/// result sets are read.
		/// </summary>
		public Filter.List _filters = new Filter.List();

		/// <summary>
		/// Loads the filter list at most once per instance, so the list is read again only after a
		/// read that failed or did not finish. Returns false when the procedure cannot be invoked,
		/// and exceptions are passed to ierror.ExceptionError.
		/// </summary>
		public bool Refresh(
			IError ierror,
			Context caller
			)
		{
			Context context =
				new Context(
					caller,
					ref nameRefresh
					);
			try
			{
				if (_filterIDs != null)
				{ // Can use existing data.
					return true;
				}

				// Filled locally and kept only after the whole list is read, so if the procedure
				// fails or throws the next call loads the list again.
				StringSet filterIDs = new StringSet();

				using (Shared.Database.Invocation invocation =
					Database.Procedures.iServiceFiltersList.Invoke(
					context.connection,
					ierror,
					context
				))
				{
					if (invocation == null)
					{
						return false;
					}

					// Columns are 0 ID, 1 name, 2 group flag (cast directly to bool) and 3 segment
					// ID. The three tables are written as each row arrives, and only the ID set
					// waits for the end of the read.
					while (invocation.Read())
					{
						string filterID =
							invocation.GetString(0);
						string name =
							invocation.GetString(1);
						bool isGroup =
							(bool)invocation.GetValue(2);
						string segmentID =
							invocation.GetString(3);

						#region Performance: maintain only pure strings.
#pragma warning disable 0618

						filterIDs.Add(filterID);
						_filterNameForID[filterID] = name;
						_filterIsGroupForID[filterID] = isGroup;
						_filterSegmentIDForID[filterID] = segmentID;

#pragma warning restore 0618
						#endregion
					}

					_filterIDs = filterIDs;
				}

				return true;
			}
			catch (Exception exception)
			{
				return
					ierror.ExceptionError(
						context,
						exception
						);
			}
		}

		/// <summary>
		/// Same lookup as LookForFilter, except that a missing filter is an internal error instead
		/// of a true result with a null filter. Example: for an ID absent from the list,
		/// LookForFilter returns true with filter null, and this method then reports 'Invalid
		/// filter ID'.
		/// </summary>
		public bool LoadFilter(
			string filterID,
			ref Filter filter,
			IError ierror,
			Context caller
			)
		{
			Context context =
				new Context(
					caller,
					ref nameLoadFilter
					);
			try
			{
				if (!LookForFilter(
					filterID,
					ref filter,
					ierror,
					context
					))
				{
					return false;
				}
				if (filter == null)
				{
					return ierror.InternalError(
						context,
						"Invalid filter ID: {0}",
						filterID
						);
				}

				return true;
			}
			catch (Exception exception)
			{
				return
					ierror.ExceptionError(
						context,
						exception
						);
			}
		}

		/// <summary>
		/// Returns true with the filter when it is cached or has just been read. Returns true with
		/// filter null for a null ID or for an ID that Refresh did not list. Only a failed call
		/// returns false.
		/// </summary>
		public bool LookForFilter(
			string filterID,
			ref Filter filter,
			IError ierror,
			Context caller
			)
		{
			Context context =
				new Context(
					caller,
					ref nameLookForFilter
					);
			try
			{
				filter = _filters.Get(filterID);
				if (filter != null)
				{
					return true;
				}
				// A null ID is never looked up in the database, so the result is true with filter
				// null.
				if (filterID == null)
				{
					return true;
				}

				// Not there? Go get it.
				if (!Refresh(
					ierror,
					context
					))
				{
					return false;
				}

				// An unknown ID is not an error here; LoadFilter is the one that treats it as one.
				if (
					#region Performance: maintain only pure strings.
#pragma warning disable 0618

					!_filterIDs.Has(filterID)

#pragma warning restore 0618
					#endregion
					)
				{
					return true;
				}

				// Create a fresh blank instance.
				filter = new Filter();
				filter.filterID = filterID;

				#region Performance: maintain only pure strings.
#pragma warning disable 0618

				filter.name =
					_filterNameForID[filterID];

#pragma warning restore 0618
				#endregion

				// The procedure returns two result sets: one row of filter columns, then one child
				// ID per row. An empty first set, or a missing second set, is an internal error.
				using (Shared.Database.Invocation invocation =
					Database.Procedures.iServiceFiltersGetByID.Invoke(
					context.connection,
					CompareID.StringID(filterID),
					ierror,
					context
				))
				{
					if (invocation == null)
					{
						return false;
					}
					if (!invocation.Read())
					{
						return
							ierror.InternalError(
								context,
								"No filter data: {0}",
								filterID
								);
					}

					filter.description =
						invocation.GetNullableString(0);
					filter.expression =
						invocation.GetNullableString(1);
					filter.matchSubject =
						(bool)invocation.GetValue(2);
					filter.matchBody =
						(bool)invocation.GetValue(3);
					filter.matchTo =
						(bool)invocation.GetValue(4);
					filter.matchFrom =
						(bool)invocation.GetValue(5);
					filter.matchContactProperty =
						(bool)invocation.GetValue(6);
					filter.matchAttachments =
						(bool)invocation.GetValue(7);
					filter.runAllChildren =
						(bool)invocation.GetValue(8);
					filter.actionID =
						invocation.GetNullableString(9);
					filter.segmentID =
						invocation.GetString(10);
					filter.isGroup =
						(bool)invocation.GetValue(11);
					if (!invocation.NextResult())
					{
						return ierror.InternalError(
							context,
							"No child data found."
							);
					}
					while (invocation.Read())
					{
						filter.childIDs.Add(
							invocation.GetString(0)
							);
					}

					// The filter is cached only after both sets are read, so a failed read leaves
					// no partial Filter in _filters.
					_filters.Add(filter);
				}

				return true;
			}
			catch (Exception exception)
			{
				return
					ierror.ExceptionError(
						context,
						exception
						);
			}
		}

		/// <summary>
		/// An empty ID passes only when allowEmpty is set. Any other ID must be in the tenant's
		/// filter list, and an unknown one is recorded as a user error rather than an internal
		/// error.
		/// </summary>
		public static bool ValidateFilterID(
			string filterID,
			bool allowEmpty,
			IError ierror,
			Context caller
			)
		{
			Context context =
				new Context(
					caller,
					ref nameValidateFilterID
					);
			try
			{
				if (CompareID.EmptyID(filterID) && allowEmpty)
				{
					return true;
				}

				if (!context.tenant.filters.Refresh(
					ierror,
					context
					))
				{
					return false;
				}
				if (
					#region Performance: maintain only pure strings.
#pragma warning disable 0618

					!context.tenant.filters._filterIDs.Has(filterID)

#pragma warning restore 0618
					#endregion
					)
				{
					return ierror.UserError(
						context,
						"Invalid filter ID: {0}",
						filterID
						);
				}

				return true;
			}
			catch (Exception exception)
			{
				return
					ierror.ExceptionError(
						context,
						exception
						);
			}
		}

		/// <summary>
		/// Validates the ID, then loads the filter into the ref argument. The empty check is
		/// repeated here so that an allowed empty ID returns true with filter untouched and never
		/// reaches LoadFilter.
		/// </summary>
		public static bool ValidateFilterID(
			string filterID,
			bool allowEmpty,
			ref Filter filter,
			IError ierror,
			Context caller
			)
		{
			Context context =
				new Context(
					caller,
					ref nameValidateFilterIDGet
					);
			try
			{
				if (CompareID.EmptyID(filterID) && allowEmpty)
				{
					return true;
				}

				if (!ValidateFilterID(
					filterID,
					allowEmpty,
					ierror,
					context
					))
				{
					return false;
				}
				// A user error in ierror, such as an unknown-ID error just recorded, stops the
				// method before loading but still returns true. Callers must therefore check
				// ierror as well as the result.
				if (ierror.HaveUserError())
				{
					return true;
				}

				if (!context.tenant.filters.LoadFilter(
					filterID,
					ref filter,
					ierror,
					context
					))
				{
					return false;
				}

				return true;
			}
			catch (Exception exception)
			{
				return
					ierror.ExceptionError(
						context,
						exception
						);
			}
		}

		/// <summary>
		/// Rejects name when another filter in the same segment already has a name that
		/// Compare.Comp matches. The filter given as filterIDAllowedToHaveIt is skipped, so
		/// renaming filter F to its current name passes, because F's own entry fails the DiffID
		/// test. Only filters in segmentID are checked, so the same name in another segment is
		/// allowed.
		/// </summary>
		public static bool ValidateUniqueName(
			string segmentID,
			string name,
			string filterIDAllowedToHaveIt,
			IError ierror,
			Context caller
			)
		{
			Context context =
				new Context(
					caller,
					ref nameValidateUniqueName
					);
			try
			{
				if (!context.tenant.filters.Refresh(
					ierror,
					context
					))
				{
					return false;
				}

				#region Performance: maintain only pure strings.
#pragma warning disable 0618

				string[] filterIDs =
					context.tenant.filters._filterSegmentIDForID.KeysOfItem(
						segmentID
						);

#pragma warning restore 0618
				#endregion

				foreach (string id in filterIDs)
				{
					#region Performance: maintain only pure strings.
#pragma warning disable 0618

					string filterName =
						context.tenant.filters._filterNameForID[id];

#pragma warning restore 0618
					#endregion

					if (Compare.Comp(filterName, name) &&
						CompareID.DiffID(id, filterIDAllowedToHaveIt))
					{
						return
							ierror.UserError(
								context,
								"Filter name '{0}' is already used in segment ID {1}.",
								name,
								segmentID
								);
					}
				}

				return true;
			}
			catch (Exception exception)
			{
				return
					ierror.ExceptionError(
						context,
						exception
						);
			}
		}

		#region Performance: maintain only pure strings.
#pragma warning disable 0618

		/// <summary>
		/// Reads the name from the list table after Refresh, without checking that filterID is
		/// listed.
		/// </summary>
		public bool GetFilterName(
			string filterID,
			ref string name,
			IError ierror,
			Context caller
			)
		{
			Context context =
				new Context(
					caller,
					ref nameGetFilterName
					);
			try
			{
				if (!Refresh(
					ierror,
					context
					))
				{
					return false;
				}

				name = _filterNameForID[filterID];

				return true;
			}
			catch (Exception exception)
			{
				return
					ierror.ExceptionError(
						context,
						exception
						);
			}
		}

		/// <summary>
		/// Like GetFilterName, except that the segment ID is passed through String.NotNull before
		/// it is returned.
		/// </summary>
		public bool GetFilterSegmentID(
			string filterID,
			ref string segmentID,
			IError ierror,
			Context caller
			)
		{
			Context context =
				new Context(
					caller,
					ref nameGetFilterSegmentID
					);
			try
			{
				if (!Refresh(
					ierror,
					context
					))
				{
					return false;
				}

				segmentID =
					String.NotNull(
						_filterSegmentIDForID[filterID]
						);

				return true;
			}
			catch (Exception exception)
			{
				return
					ierror.ExceptionError(
						context,
						exception
						);
			}
		}

		/// <summary>
		/// Reads the group flag from the list table after Refresh, without checking that filterID
		/// is listed.
		/// </summary>
		public bool GetFilterIsGroup(
			string filterID,
			ref bool isGroup,
			IError ierror,
			Context caller
			)
		{
			Context context =
				new Context(
					caller,
					ref nameGetFilterIsGroup
					);
			try
			{
				if (!Refresh(
					ierror,
					context
					))
				{
					return false;
				}

				isGroup = _filterIsGroupForID[filterID];

				return true;
			}
			catch (Exception exception)
			{
				return
					ierror.ExceptionError(
						context,
						exception
						);
			}
		}

		/// <summary>
		/// Comparison for Array.Sort that orders two filter IDs by their names, ignoring case. It
		/// reads the tables without calling Refresh, so it is used only after a caller has
		/// refreshed.
		/// </summary>
		private int FilterNameCompare(
			string leftID,
			string rightID
			)
		{
			return
				string.Compare(
					_filterNameForID[leftID],
					_filterNameForID[rightID],
					true
					);
		}

		/// <summary>
		/// Appends to filterIDs the IDs of filters in segmentID whose group flag equals getGroups,
		/// sorted by name. Example: with getGroups true, a segment holding groups 'b' and 'A' plus
		/// one plain filter gives only the two groups, in the order A, b. Existing entries of
		/// filterIDs are kept, and only the appended block is sorted.
		/// </summary>
		public bool FiltersIDSorted(
			string segmentID,
			bool getGroups,
			ref List<string> filterIDs,
			IError ierror,
			Context caller
			)
		{
			Context context =
				new Context(
					caller,
					ref nameFiltersIDSortedEither
					);
			try
			{
				if (!Refresh(
					ierror,
					context
					))
				{
					return false;
				}

				// Matches an ID when its segment compares equal to the wanted one and its group
				// flag equals getGroups.
				StringTable<string>.ItemMatches matchEither =
					delegate (
						string id,
						string segID,
						string wanted
						)
					{
						return
							Compare.Comp(segID, wanted) &&
							_filterIsGroupForID[id] == getGroups;
					};

				string[] ids =
					_filterSegmentIDForID.KeysOfItem(
						segmentID,
						matchEither
						);

				Array.Sort(
					ids,
					new Comparison<string>(FilterNameCompare)
					);

				filterIDs = String.NotNull(filterIDs);
				filterIDs.AddRange(ids);

				return true;
			}
			catch (Exception exception)
			{
				return
					ierror.ExceptionError(
						context,
						exception
						);
			}
		}

		/// <summary>
		/// Same as the other overload but without the group test: every filter of the segment,
		/// groups and plain filters together, is sorted by name and appended.
		/// </summary>
		public bool FiltersIDSorted(
			string segmentID,
			ref List<string> filterIDs,
			IError ierror,
			Context caller
			)
		{
			Context context =
				new Context(
					caller,
					ref nameFiltersIDSorted
					);
			try
			{
				if (!Refresh(
					ierror,
					context
					))
				{
					return false;
				}

				string[] ids =
					_filterSegmentIDForID.KeysOfItem(
						segmentID
						);
				Array.Sort(
					ids,
					new Comparison<string>(FilterNameCompare)
					);

				filterIDs = String.NotNull(filterIDs);
				filterIDs.AddRange(ids);

				return true;
			}
			catch (Exception exception)
			{
				return
					ierror.ExceptionError(
						context,
						exception
						);
			}
		}

		/// <summary>
		/// Refresh must run first, because _filterIDs is added to directly below and is null until
		/// a list has been read. The procedure adds the row and writes the new ID into
		/// filter.filterID. No check for a unique name is made here; ValidateUniqueName does that
		/// separately.
		/// </summary>
		public bool CreateFilter(
			string name,
			bool isGroup,
			string segmentID,
			ref Filter filter,
			IError ierror,
			Context caller
			)
		{
			Context context =
				new Context(
					caller,
					ref nameCreateFilter
					);
			try
			{
				if (!Refresh(
					ierror,
					context
					))
				{
					return false;
				}

				filter = new Filter();
				filter.name = name;
				filter.isGroup = isGroup;
				filter.segmentID = segmentID;
				if (!Procedures.iServiceFiltersAdd.SingleResultString(
					context.connection,
					CompareID.StringID(segmentID),
					name,
					isGroup,
					ref filter.filterID,
					ierror,
					context
				))
				{
					return false;
				}

				// Every cache is patched so that later lookups find the filter without a reload.
				// The segment's name-to-ID map is updated only when that segment is already in the
				// tenant's segment list.
				_filterIDs.Add(filter.filterID);
				_filters.Add(filter);
				_filterNameForID[filter.filterID] = name;
				_filterIsGroupForID[filter.filterID] = isGroup;
				_filterSegmentIDForID[filter.filterID] = segmentID;
				Segment segment =
					context.tenant.segments._segments.Get(segmentID);
				if (segment != null)
				{
					segment._filterIDForName[name] = filter.filterID;
				}

				return true;
			}
			catch (Exception exception)
			{
				return
					ierror.ExceptionError(
						context,
						exception
						);
			}
		}
		#endregion

		/// <summary>
		/// Adds to filterIDs each filter whose action has a step that sets the given interaction
		/// property, either through interactionPropertySet or through interactionSetParent. Every
		/// listed filter is loaded, so each uncached filter costs a database read. Filters without
		/// an action are skipped.
		/// </summary>
		public bool ThatReference(
			InteractionPropertyDefinition property,
			StringSet filterIDs,
			IError ierror,
			Context caller
			)
		{
			Context context =
				new Context(
					caller,
					ref nameThatReference
					);
			try
			{
				if (!Refresh(
					ierror,
					context
					))
				{
					return false;
				}

				#region Performance: maintain only pure strings.
#pragma warning disable 0618

				// LoadFilter can reach Refresh, which returns at once here because the list is
				// already loaded, so the set being enumerated is not changed during the loop.
				foreach (
					string filterID
					in _filterIDs.Values
					)
				{
					Filter filter = null;
					if (!LoadFilter(
						filterID,
						ref filter,
						ierror,
						context
						))
					{
						return false;
					}
					if (CompareID.EmptyID(filter.actionID))
					{
						continue;
					}
					Action action = null;
					if (!context.tenant.actions.LoadAction(
						filter.actionID,
						ref action,
						ierror,
						context
						))
					{
						return false;
					}
					// Wrap provides the action's steps as an ActionsAction, and each step is
					// checked against both property references.
					Action.ActionsAction actionSteps = null;
					if (!action.Wrap(
						ref actionSteps,
						ierror,
						context
						))
					{
						return false;
					}

					foreach (
						Action.ActionsActionStep actionStep
						in actionSteps.steps
						)
					{
						if (actionStep.interactionPropertySet != null &&
							CompareID.SameID(
							actionStep.interactionPropertySet.propertyID,
							property.propertyID))
						{
							filterIDs.Add(filter.filterID);
						}
						else if (
							actionStep.interactionSetParent != null &&
							CompareID.SameID(
							actionStep.interactionSetParent.propertyID,
							property.propertyID))
						{
							filterIDs.Add(filter.filterID);
						}
					}
				}

#pragma warning restore 0618
				#endregion

				return true;
			}
			catch (Exception exception)
			{
				return
					ierror.ExceptionError(
						context,
						exception
						);
			}
		}

		/// <summary>
		/// Deletes the database row first and only then removes the filter from the caches, so a
		/// failed procedure leaves the caches unchanged.
		/// </summary>
		public bool Delete(
			string filterID,
			IError ierror,
			Context caller
			)
		{
			Context context =
				new Context(
					caller,
					ref nameDelete
					);
			try
			{
				if (!Refresh(
					ierror,
					context
					))
				{
					return false;
				}

				if (!Procedures.iServiceFiltersDelete.NoResult(
					context.connection,
					CompareID.StringID(filterID),
					ierror,
					context
				))
				{
					return false;
				}

				{
					#region Performance: maintain only pure strings.
#pragma warning disable 0618

					// The segment and name are read from the tables before the Remove calls below
					// clear them. The segment's name-map entry is set to null rather than removed.
					Segment segment =
						context.tenant.segments._segments.Get(
							_filterSegmentIDForID[filterID]
							);
					if (segment != null)
					{
						segment._filterIDForName[_filterNameForID[filterID]] =
							null;
					}

					_filterIDs.Remove(filterID);
					_filters.Remove(filterID);
					_filterNameForID.Remove(filterID);
					_filterIsGroupForID.Remove(filterID);
					_filterSegmentIDForID.Remove(filterID);

#pragma warning restore 0618
					#endregion
				}

				return true;
			}
			catch (Exception exception)
			{
				return
					ierror.ExceptionError(
						context,
						exception
						);
			}
		}

		/// <summary>
		/// One output row holding a filter's ID, name and segment ID.
		/// </summary>
		public class FiltersList
		{
			public string filterID;
			public string name;
			public string segmentID;

			[XmlIgnore]
			private static string nameFilterList =
				"Filters.FiltersList.FilterList";

			/// <summary>
			/// Adds one row per ID, in input order. Each row is added to result before its fields
			/// are filled, so when a lookup fails the loop stops with the rows so far still in
			/// result.
			/// </summary>
			public static bool FilterList(
				IEnumerable<string> filterIDs,
				List<FiltersList> result,
				IError ierror,
				Context caller
				)
			{
				Context context =
					new Context(
						caller,
						ref nameFilterList
						);
				try
				{
					foreach (string filterID in filterIDs)
					{
						FiltersList filtersList =
							new FiltersList();
						result.Add(filtersList);
						filtersList.filterID = filterID;

						#region Performance: maintain only pure strings.
#pragma warning disable 0618

						if (!context.tenant.filters.GetFilterSegmentID(
							filterID,
							ref filtersList.segmentID,
							ierror,
							context
						))
						{
							return false;
						}

						if (!context.tenant.filters.GetFilterName(
							filterID,
							ref filtersList.name,
							ierror,
							context
						))
						{
							return false;
						}

#pragma warning restore 0618
						#endregion
					}

					return true;
				}
				catch (Exception exception)
				{
					return
						ierror.ExceptionError(
							context,
							exception
							);
				}
			}
		}

		/// <summary>
		/// Same as FiltersList with the group flag added; here the name is read before the segment.
		/// </summary>
		public class FiltersGroupsList
		{
			public string filterID;
			public string name;
			public string segmentID;
			public bool isGroup;

			[XmlIgnore]
			private static string nameFilterList =
				"Filters.FiltersGroupsList.FilterList";

			public static bool FilterList(
				IEnumerable<string> filterIDs,
				List<FiltersGroupsList> result,
				IError ierror,
				Context caller
				)
			{
				Context context =
					new Context(
						caller,
						ref nameFilterList
						);
				try
				{
					foreach (string filterID in filterIDs)
					{
						FiltersGroupsList filtersList =
							new FiltersGroupsList();
						result.Add(filtersList);
						filtersList.filterID = filterID;

						#region Performance: maintain only pure strings.
#pragma warning disable 0618

						if (!context.tenant.filters.GetFilterName(
							filterID,
							ref filtersList.name,
							ierror,
							context
						))
						{
							return false;
						}
						if (!context.tenant.filters.GetFilterSegmentID(
							filterID,
							ref filtersList.segmentID,
							ierror,
							context
						))
						{
							return false;
						}
						if (!context.tenant.filters.GetFilterIsGroup(
							filterID,
							ref filtersList.isGroup,
							ierror,
							context
						))
						{
							return false;
						}

#pragma warning restore 0618
						#endregion
					}

					return true;
				}
				catch (Exception exception)
				{
					return
						ierror.ExceptionError(
							context,
							exception
							);
				}
			}
		}

		/// <summary>
		/// Carries a filter's stored settings, with its action held as ActionsAction steps instead
		/// of an action ID.
		/// </summary>
		public class FiltersGetByIDResult
		{
			public string segmentID;
			public string name;
			public string description;
			public bool isGroup;
			public string expression;
			public bool matchSubject;
			public bool matchBody;
			public bool matchTo;
			public bool matchFrom;
			public bool matchContactProperty;
			public bool matchAttachments;
			public Action.ActionsAction action;
			public bool runAllChildren;
			public List<string> childIDs;
		}
	}
}

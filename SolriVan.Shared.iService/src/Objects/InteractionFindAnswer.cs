/*
 * Creates knowledge-base answer interactions and keeps their view and rating counts cached.
 * MakeFindAnswer makes a base ID, then a composition record, then the question and answer bodies.
 * It then registers the answer row and attaches an InteractionFindAnswer to the new composition.
 * The owner field holds the composition, not the interaction, so the instance methods reach the
 * stored record through interaction.interaction. Viewed, GetFeedback and SubmitFeedback each call
 * one stored procedure and copy its results into fields or ref parameters.
 */
using System;
using System.Web.Script.Serialization;
using SolriVan;
using SolriVan.Shared.Database;
using SolriVan.Shared.iService;
using SolriVan.Shared.iService.Database;
using static SolriVan.Shared.iService.Database.Procedures;
using Sample;




namespace SolriVan.Shared.iService.Objects
{
	/// <summary>
	/// Knowledge-base answer data: whether it is public, its view count and star-rating counts.
	/// </summary>
	public class InteractionFindAnswer
	{
		public InteractionFindAnswer(InteractionComposition owner)
		{
			interaction = owner;
		}

		/////////////////////////
		// Properties
		/////////////////////////

		public InteractionComposition interaction;
		public bool isPublic;
		public int viewCount;
		public int ratingCount1;
		public int ratingCount2;
		public int ratingCount3;
		public int ratingCount4;
		public int ratingCount5;
		/// <summary>
		/// SubmitFeedback derives these two values from the five counts above; no procedure returns
		/// them directly.
		/// </summary>
		public int ratingCountTotal;
		public float ratingAverage;
		public Nullable<DateTime> modifiedTime;
		public string creatorID;

		static string nameMakeFindAnswer = "InteractionComposition.MakeFindAnswer";
		public static bool MakeFindAnswer(Topic topic, string subject, string question, string answer, bool isPublic, Contact agent, string descriptionCode, int magic,
			ref Interaction interaction, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameMakeFindAnswer);
			try
			{
				// Types and statuses are refreshed first, because their private-note status and
				// find-answer type objects are passed to both the ID call and the record call.
				if (!context.connection.CheckRefresh(ierror, context, context.tenant.interactionTypes, context.tenant.statuses)) 
					return false;

				string interactionID = null;
				// The ID is made before the record, because MakeCompositionRecord expects an
				// existing interaction ID.
				if (!Interactions.MakeInteractionBaseID(null, SolriVan.CompareID.GetID(topic), null, Time.CurrentTime(), context.tenant.statuses.statusPrivateNote, context.tenant.interactionTypes.typeFindAnswer, agent, null, descriptionCode, magic, ref interactionID, ierror, context))
					return false;

				// Passing null for responseTo makes the answer the root of its own thread, and
				// customer and tags are null. The ID call and this call each take their own
				// current time, so the two timestamps can differ slightly.
				if (!InteractionComposition.MakeCompositionRecord(interactionID, null, SolriVan.CompareID.GetID(topic), null, context.tenant.statuses.statusPrivateNote, context.tenant.interactionTypes.typeFindAnswer, null,
					subject, Time.CurrentTime(), agent, ref interaction, ierror, context))
					return false;

				// Question and answer are stored as bodies named "question" and "answer", not
				// plain or html.
				if (!interaction.AddBody(question, "question", ierror, context)) return false;
				if (!interaction.AddBody(answer, "answer", ierror, context)) return false;

				// REGISTER
				if (!SolriVan.Shared.iService.Database.Procedures.iServiceInteractionsFindAnswersCreate.NoResult(context.connection, SolriVan.CompareID.StringID(interaction), isPublic, ierror, context))
					return false;

				// The in-memory object is attached only after registration succeeded. If an
				// earlier step fails, the interaction may already hold bodies and records but has
				// no findAnswer.
				interaction.composition.findAnswer = new InteractionFindAnswer(interaction.composition);
				interaction.composition.findAnswer.isPublic = isPublic;

				return true;
			}
			catch (Exception x) { return ierror.ExceptionError(context, x); }
		}

		static string nameModify = "InteractionFindAnswer.Modify";
		public bool Modify(bool isPublic, string questionText, string answerText, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameModify);
			try
			{
				// The bodies are written before the flag and time. If the answer body fails, the
				// new question body stays stored while the cached isPublic keeps its old value.
				if (!interaction.interaction.ModifyBody(questionText, "question", ierror, context)) return false;
				if (!interaction.interaction.ModifyBody(answerText, "answer", ierror, context)) return false;
				if (!SolriVan.Shared.iService.Database.Procedures.iServiceInteractionsFindAnswersModify.NoResult(context.connection,
					SolriVan.CompareID.StringID(interaction.interaction), isPublic, Time.CurrentTime(), ierror, context))
					return false;

				this.isPublic = isPublic;
				// The cached time is read again after the database write, so it may differ
				// slightly from the stored value.
				this.modifiedTime = Time.CurrentTime();

				return true;
			}
			catch (Exception x) { return ierror.ExceptionError(context, x); }
		}

		static string nameViewed = "InteractionFindAnswer.Viewed";
		public bool Viewed(IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameViewed);
			try
			{
				// The view count comes back from the database, so the cached count matches the
				// stored total after each view.
				if (!SolriVan.Shared.iService.Database.Procedures.iServiceInteractionsFindAnswersView.SingleResultInteger(context.connection,
					SolriVan.CompareID.StringID(interaction.interaction), ref viewCount, ierror, context)) 
					return false;

				return true;
			}
			catch (Exception x) { return ierror.ExceptionError(context, x); }
		}

		static string nameGetFeedback = "InteractionFindAnswer.GetFeedback";
		public bool GetFeedback(Contact callingAgent, string sessionGuid, string ipAddress,
			ref int feedbackCaller, ref int feedbackIPAddress, ref DateTime anonRateTime, 
			IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameGetFeedback);
			try
			{
				using (SolriVan.Shared.Database.Invocation _invocation = SolriVan.Shared.iService.Database.Procedures.iServiceInteractionsFindAnswersFeedbackGet.Invoke(context.connection,
					SolriVan.CompareID.StringID(interaction.interaction), SolriVan.CompareID.StringID(callingAgent), sessionGuid, ipAddress,
					ierror, context))
				{
					if (_invocation == null) return false; // error

					// Anonymous callers get an extra first result set with the IP feedback and
					// rate time; a signed-in agent does not, so the reads shift.
					if (callingAgent == null)
					{
						// If there is no row for this IP, feedbackIPAddress becomes 0 and
						// anonRateTime keeps whatever value the caller passed in.
						if (_invocation.Read())
						{
							// These casts unbox, so each column must come back as exactly int or
							// DateTime. Any other type throws InvalidCastException, which
							// ExceptionError reports.
							feedbackIPAddress = (int)_invocation.GetValue(0);
							anonRateTime = (DateTime)_invocation.GetValue(1);
						}
						else
							feedbackIPAddress = 0;

						if (!_invocation.NextResult()) return ierror.InternalError(context, "No session info in result.");
					}
					else
						feedbackIPAddress = 0;

					// Example: if the session set has a row with 3 and the contact set has no row,
					// feedbackCaller stays 3. If both sets have rows, the contact value wins. If
					// neither has a row, it is 0.
					if (_invocation.Read())
						feedbackCaller = (int)_invocation.GetValue(0);
					else
						feedbackCaller = 0;

					if (!_invocation.NextResult()) return ierror.InternalError(context, "No contact info in result.");

					// A row in the contact result set overwrites the value read from the session
					// set.
					if (_invocation.Read())
						feedbackCaller = (int)_invocation.GetValue(0);
				}

				return true;
			}
			catch (Exception x) { return ierror.ExceptionError(context, x); }
		}

		static string nameSubmitFeedback = "InteractionFindAnswer.SubmitFeedback";
		public bool SubmitFeedback(Contact callingAgent, string sessionGuid, string ipAddress,
			int rating,
			IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameSubmitFeedback);
			try
			{
				// The procedure stores the rating and returns the current per-star counts in one
				// row: columns 0 to 4 for one to five stars. The cache therefore takes the stored
				// totals instead of adding this rating locally.
				using (SolriVan.Shared.Database.Invocation _invocation = SolriVan.Shared.iService.Database.Procedures.iServiceInteractionsFindAnswersFeedbackSumit.Invoke(context.connection,
					SolriVan.CompareID.StringID(interaction.interaction), Time.CurrentTime(), rating, SolriVan.CompareID.StringID(callingAgent), sessionGuid, ipAddress,
					ierror, context))
				{
					if (_invocation == null) return false; // error

					// A missing row fails before any count is touched, so the five cached counts
					// and the derived values stay as they were.
					if (!_invocation.Read()) return ierror.InternalError(context, "No data returned from procedure call.");
					ratingCount1 = (int)_invocation.GetValue(0);
					ratingCount2 = (int)_invocation.GetValue(1);
					ratingCount3 = (int)_invocation.GetValue(2);
					ratingCount4 = (int)_invocation.GetValue(3);
					ratingCount5 = (int)_invocation.GetValue(4);
				}

				// For counts 2,0,0,0,3 the total is 5.
				ratingCountTotal = (ratingCount1 + ratingCount2 + ratingCount3 + ratingCount4 + ratingCount5);
				// Weighted mean of stars; Math.Max keeps the divisor at least 1. For counts
				// 0,0,1,0,1: total 2, (3+5)/2 = 4.0; with no ratings it is 0.
				ratingAverage = (float)(ratingCount1 + (ratingCount2 * 2) + (ratingCount3 * 3) + (ratingCount4 * 4) + (ratingCount5 * 5)) / Math.Max(1, ratingCountTotal);

				return true;
			}
			catch (Exception x) { return ierror.ExceptionError(context, x); }
		}

	}


}

/*
 * Parses action markup in two passes into a list of Action objects, each holding decoded steps.
 * First, Evaluate runs the shared action regex over the body with the Match-based BlockEvaluator,
 * which swaps every marker for a fresh magic GUID and builds a Block tree, using blockStack to
 * track the open block. Then the tree-walking BlockEvaluator overloads visit the root's children:
 * action blocks start a new Action, and step blocks find their type in the Action.actionInfo
 * table, construct it and decode the text between their begin and end GUIDs. Errors go through the
 * IError sink, and thrown exceptions become ExceptionError results.
 */
using Sample;
using SolriVan;
using SolriVan.Shared;
using SolriVan.Shared.Database;
using SolriVan.Shared.iService.Database;
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace SolriVan.Shared.iService.Objects
{
	public class ActionParse
	{
		/// <summary>
		/// A node of the marker tree: guidBegin, guidElse and guidEnd are the GUIDs that replaced
		/// its opening, else and closing markers, and blocks collected after its else marker go to
		/// childrenElse instead of children.
		/// </summary>
		public class Block
		{
			public Block		parent;
			public Match		match;
			public string		guidBegin;
			public string		guidElse;
			public string		guidEnd;
			public	List<Block>					children			= new List<Block>();
			public	List<Block>					childrenElse= new List<Block>();
			public	SolriVan.Shared.iService.Objects.Action.Arguments		locals					= new SolriVan.Shared.iService.Objects.Action.Arguments();
			/// <summary>
			/// Looks the name up in this block's locals, then in each parent in turn, so an inner
			/// block sees outer values and the nearest non-null value wins; null when no block in
			/// the chain has one.
			/// </summary>
			public	T									GetLocal<T>(
																string name)
																where T : class
			{
				for (Block	block = this; block != null; block = block.parent)
				{
					T	result = block.locals.GetValue<T>(name);
					if (result != null)
						return result;
				}
				return null;
			}
			/// <summary>
			/// Writes only to this block's own locals, so a value set here shadows, and does not
			/// change, an outer block's value of the same name.
			/// </summary>
			public	void							SetLocal<T>(
																string name,
																T value)
																where T : class
			{
				locals.ReplaceValue<T>(name, value);
			}
		}

		public class Action
		{
			public string checkInput;
			public string checkRegex;
			/// <summary>
			/// Steps in the order their markers appear in the body.
			/// </summary>
			public List<SolriVan.Shared.iService.Objects.Action.IActionStep> steps = new List<SolriVan.Shared.iService.Objects.Action.IActionStep>();
		}

		public List<Action>						actions				= new List<Action>();
		/// <summary>
		/// Parent of top-level blocks; only its children are walked in the second pass.
		/// </summary>
		public Block									rootBlock			= new Block();
		/// <summary>
		/// The action that step blocks are appended to; a step outside any action creates one and
		/// leaves it set, so consecutive top-level steps share one Action until the next action
		/// block clears it.
		/// </summary>
		private Action								currentAction;
		/// <summary>
		/// Open blocks, innermost last; an end marker pops the top block whatever kind of end it
		/// is.
		/// </summary>
		private List<Block>						blockStack		= new List<Block>();
		public	int										iterationCount;
		public	int										iterationNum	= -1;
		public	string								inputPrefix		= "";

		/// <summary>
		/// Kept in a field so SetupError can report without taking the sink as a parameter.
		/// </summary>
		private	IError						ierror;
		private	Context						context;

		private static string nameEvaluate = "ActionParse.Evaluate";
		public	bool					Evaluate(
												string								body,
												IError				ierror,
												Context				caller)
		{
			Context context = new Context(caller, ref nameEvaluate); try
			{
				this.ierror = ierror;
				this.context = context;
				// Regex.Replace calls the Match overload once per marker in order of appearance,
				// which is what lets blockStack pair each end with the latest open block. Example:
				// action marker, step marker, body, end, end becomes g1 g2 body g3 g4, with the
				// step block holding g2 and g3.
				string html = Sample.Regex.actionRegex.Replace(body, BlockEvaluator);
				if (!BlockEvaluator(ref html, ierror, context))
					return false;
				return true;
			}
			catch (Exception exception) { return ierror.ExceptionError(context, exception); }
		}

		/// <summary>
		/// Match evaluator for the first pass: returns the GUID that replaces the marker text, or
		/// an empty string, which drops the marker, when an else or end marker has no open block or
		/// that block already has one.
		/// </summary>
		private	string					BlockEvaluator(
												Match match)
		{
			bool	isIf					= match.Groups["if"].Value.Length > 0;
			bool	isRepeat			= match.Groups["repeat"].Value.Length > 0;
			bool	isElse				= match.Groups["else"].Value.Length > 0;
			bool	isEnd					= match.Groups["endif"].Value.Length > 0 || match.Groups["endrepeat"].Value.Length > 0 || match.Groups["endaction"].Value.Length > 0 || match.Groups["endstep"].Value.Length > 0;
			bool	isAction			= match.Groups["action"].Value.Length > 0;
			bool	isStep				= match.Groups["step"].Value.Length > 0;
			bool	isInclude			= match.Groups["include"].Value.Length > 0;
			string guid				= Magic.GetMagicGuid();

			if (isInclude)
			{
				// Include markers become leaf blocks: they are attached to the current block but
				// not pushed, so they take no end marker.
				Block	block				= new Block();
				block.guidBegin			= guid;
				block.match					= match;
				block.parent				= blockStack.Count > 0 ? blockStack[blockStack.Count - 1] : rootBlock;
				if (block.parent.guidElse == null)
					block.parent.children.Add(block);
				else
					block.parent.childrenElse.Add(block);
			}
			else if (isIf || isRepeat || isAction || isStep)
			{
				Block	block				= new Block();
				block.guidBegin			= guid;
				block.match					= match;
				block.parent				= blockStack.Count > 0 ? blockStack[blockStack.Count - 1] : rootBlock;
				// Once the parent has seen an else marker, later blocks belong to its else branch.
				if (block.parent.guidElse == null)
					block.parent.children.Add(block);
				else
					block.parent.childrenElse.Add(block);
				// Pushed so that following markers nest under this block until its end marker pops
				// it.
				blockStack.Add(block);
			}
			else if (isElse)
			{
				Block	block				= blockStack.Count > 0 ? blockStack[blockStack.Count - 1] : null;
				if (block == null || block.guidElse != null)
					return "";
				block.guidElse				= guid;
			}
			else if (isEnd)
			{
				Block block = blockStack.Count > 0 ? blockStack[blockStack.Count - 1] : null;
				if (block == null || block.guidEnd != null)
					return "";
				block.guidEnd				= guid;
				blockStack.RemoveAt(blockStack.Count - 1);
			}
			return guid;
		}

		private static string nameBlockEvaluator = "ActionParse.BlockEvaluator";
		/// <summary>
		/// Second-pass entry: visits the top-level blocks in order and stops at the first failure.
		/// </summary>
		private	bool					BlockEvaluator(
												ref string					html,
												IError				ierror,
												Context				caller)
		{
			Context context = new Context(caller, ref nameBlockEvaluator); try
			{
				foreach (Block child in rootBlock.children)
				{
					if (!BlockEvaluator(ref html, child, ierror, context))
						return false;
				}
				return true;
			}
			catch (Exception exception) { return ierror.ExceptionError(context, exception); }
		}

		private bool SetupError(Context context, string messageFormat, params object[] messageParams)
		{
			return ierror.UserError(context, messageFormat, messageParams);
		}

		private static string nameBlockEvaluatorBlock = "ActionParse.BlockEvaluatorBlock";
		/// <summary>
		/// Handles one block of the tree. An action nested in another action is rejected because
		/// currentAction is set and the parent is not the root; any kind other than action or step,
		/// such as if, repeat or include, is reported as an invalid block marker.
		/// </summary>
		private	bool					BlockEvaluator(
												ref string					html,
												Block								block,
												IError				ierror,
												Context				caller)
		{
			Context context = new Context(caller, ref nameBlockEvaluatorBlock); try
			{
				bool	isAction			= block.match.Groups["action"].Value.Length > 0;
				bool	isStep				= block.match.Groups["step"].Value.Length > 0;
				if (isAction)
				{
					if (currentAction != null && block.parent != rootBlock)
						return SetupError(context, "$action$ not allowed within another action or step: {0}", block.match.Value);
					currentAction = new Action();
					actions.Add(currentAction);

					// Only action blocks walk their children; blocks nested in a step are not
					// visited.
					foreach (Block child in block.children)
					{
						if (!BlockEvaluator(ref html, child, ierror, context))
							return false;
					}

					// Cleared so the next top-level step starts a new Action.
					currentAction = null;
					// Removes the whole block, from its begin GUID through its end GUID, from the
					// working text.
					html = ReplaceFrom(block.guidBegin, block.guidEnd, "", html);
				}
				else if (isStep)
				{
					string stepParam = block.match.Groups["stepparam"].Value;
					if (currentAction == null)
					{
						currentAction = new Action();
						actions.Add(currentAction);
					}
					string localHtml = BetweenGuids(block.guidBegin, block.guidEnd, html);
					// Uses the first table entry whose stepParam matches; when none matches, no
					// step is added and the block text is still removed.
					foreach (SolriVan.Shared.iService.Objects.Action.ActionInfo actionInfo in SolriVan.Shared.iService.Objects.Action.actionInfo)
					{
						if (Compare.Comp(stepParam, actionInfo.stepParam))
						{
							// Each step type needs a public parameterless constructor for this
							// call.
							SolriVan.Shared.iService.Objects.Action.IActionStep step = (SolriVan.Shared.iService.Objects.Action.IActionStep) actionInfo.actionType.GetConstructor(new Type[] {}).Invoke(new object[] {} );
							// Decode gets only the text between the block's GUIDs, without the
							// GUIDs themselves.
							if (!step.Decode(localHtml, ierror, context))
								return false;
							currentAction.steps.Add(step);
							break;
						}
					}
					html = ReplaceFrom(block.guidBegin, block.guidEnd, "", html);
				}
				else
				{
					return SetupError(context, "Invalid block marker: {0}", block.match.Value);
				}
				return true;
			}
			catch (Exception exception) { return ierror.ExceptionError(context, exception); }
		}

		private	string RemoveGuid(string guid, string html)
		{
			if (guid != null && guid.Length > 0)
				html				=		html.Replace(guid,"");
			return html;
		}
		/// <summary>
		/// Removes from the start GUID through the end of the end GUID, or to the end of the text
		/// when endGuid is null; the text is returned unchanged if the start is missing or the end
		/// GUID is missing or comes first.
		/// </summary>
		private	string RemoveFrom(string startGuid, string endGuid, string html)
		{
			int	p0 = html.IndexOf(startGuid);
			if (p0 == -1)
				return html;
			if (endGuid == null)
				return html.Remove(p0);
			int p1 = html.IndexOf(endGuid);
			if (p1 < p0)
				return html;
			return html.Remove(p0, p1 - p0 + endGuid.Length);
		}

		/// <summary>
		/// Returns the text strictly between the two GUIDs, or everything after the start when
		/// endGuid is null; empty if the start is missing or the end is missing or lies before the
		/// start GUID's end.
		/// </summary>
		private	string BetweenGuids(string startGuid, string endGuid, string html)
		{
			int	p0 = html.IndexOf(startGuid);
			if (p0 == -1)
				return "";
			p0 += startGuid.Length;
			if (endGuid == null)
				return html.Substring(p0);
			int	p1 = html.IndexOf(endGuid);
			if (p1 < p0)
				return "";
			return html.Substring(p0, p1 - p0);
		}

		/// <summary>
		/// Like RemoveFrom, but puts replacement where the span was. Example: with G1 and G2 as the
		/// GUIDs, aG1xG2b and an empty replacement give ab.
		/// </summary>
		private	string ReplaceFrom(string startGuid, string endGuid, string replacement, string html)
		{
			int	p0				= html.IndexOf(startGuid);
			if (p0 == -1)
				return html;
			if (endGuid == null)
				return html.Remove(p0) + replacement;
			int p1 = html.IndexOf(endGuid);
			if (p1 < p0)
				return html;
			return html.Substring(0, p0) + replacement + html.Substring(p1 + endGuid.Length);
		}
	}
}

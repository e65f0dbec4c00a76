/*
 * Walks a ladder program through the visitor service and records which implicit variables the
 * generated code will need: network results, enable flags, block outputs, parallel branch results
 * and edge triggers. The inherited _expression field acts as a power-flow marker. Contacts, inputs
 * and closed parallels set it to a shared TRUE expression. Coils, jumps, returns, output variables
 * and blocks without a main output clear it. Whatever flow is still set when a network or a later
 * parallel branch ends gets its own variable, and Result then turns the two collected lists into
 * declaration statements.
 */
using System.Collections.Generic;
using System.Linq;
using PELTELOR.ELREVIA.LadderObject.Visitor;
using PELTELOR.ELREVIA.LadderObject.Identification;
using PELTELOR.ElreVia.Core.LanguageModel;

namespace PELTELOR.ELREVIA.LadderObject.LanguageModel
{
	internal class DeclarationSnippetProvider : AbstractLanguageModelSnippetProvider
	{
		/// <summary>
		/// Instance-scoped variables; trigger variables for actions, POU methods and property
		/// accessors go to _implStaticVars instead.
		/// </summary>
		private readonly ImplVarList _implVars;
		private readonly ImplVarList _implStaticVars;

		internal IExpression _dummyExpr;


		internal DeclarationSnippetProvider(LanguageModelServiceParams parameters, IIdentificationModel identificationModel, ILadderVisitorService lvs) : base(parameters, identificationModel, lvs)
		{
			_implVars = new ImplVarList(ObjectName);
			_implStaticVars = new ImplVarList(ObjectName);

			// Starts with no pending flow; Process(Network) sets one only for a non-empty network.
			_expression = null;
		}

		private IExpression DummyExpression
		{
			// Created on first use and then reused, so every element that sets a flow shares this
			// one expression object.
			get { return _dummyExpr ?? (_dummyExpr = Builder.CreateExpression("TRUE")); }
		}

		private void SetDummyExpression()
		{
			SetExpression(DummyExpression);
		}

		#region IDeclarationSnippetProvider Members

		/// <summary>
		/// Appends at most two statements, instance declarations first and static ones second. The
		/// instance declarations are qualified by ObjectName only for the Default owner type. An
		/// empty list adds nothing.
		/// </summary>
		public override ISequenceStatement Result
		{
			get
			{
				// variable declaration
				if (_implVars.List.Any())
					Res.AddStatement(Builder.CreateImplicitVariableDeclarations(_implVars.List, _ownerObjectType == OwnerObjectType.Default ? ObjectName : null));
				if (_implStaticVars.List.Any())
					Res.AddStatement(Builder.CreateStaticImplicitVariableDeclarationSnippet(_implStaticVars.List));
				return Res;
			}
		}

		#endregion

		#region ILadderStructureVisitor Members

		protected override PELTELOR.ELREVIA.LadderObject.Visitor.Traversal Process(Network network)
		{
			// A commented-out network gets no variables, and Specific keeps the default walk out
			// of its contents.
			if (network.OutCommented)
				return Traversal.Specific;
			if(network.Sequence.Elements.Any())
				_expression = Builder.CreateExpression("TRUE");
			_lvs.AcceptVisitor(this, network.Sequence);
			// A flow still set after the whole sequence means no sink consumed it, so the network
			// result needs a variable keyed by the network id.
			if (_expression != null)
			{
				_implVars.Add(GetId(network));
				ClearExpression();
			}
			return Traversal.Specific;
		}

		protected override PELTELOR.ELREVIA.LadderObject.Visitor.Traversal Process(Contact contact)
		{
			// Records a trigger variable if the operand has an edge; the flow stays live for the
			// elements that follow.
			Trigger(contact.Operand);
			SetDummyExpression();
			return Traversal.Specific;
		}

		protected override PELTELOR.ELREVIA.LadderObject.Visitor.Traversal Process(Coil coil)
		{
			// A coil consumes the flow, so no network result variable is needed for it.
			ClearExpression();
			return Traversal.Specific;
		}

		protected override PELTELOR.ELREVIA.LadderObject.Visitor.Traversal Process(Jump jump)
		{
			ClearExpression();
			return Traversal.Specific;
		}

		protected override PELTELOR.ELREVIA.LadderObject.Visitor.Traversal Process(Return ret)
		{
			ClearExpression();
			return Traversal.Default;
		}

		protected override Traversal Process(InVariable inVariable)
		{
			Trigger(inVariable.Operand);
			SetDummyExpression();
			return Traversal.Specific;
		}

		protected override PELTELOR.ELREVIA.LadderObject.Visitor.Traversal Process(OutVariable outVariable)
		{
			ClearExpression();
			return Traversal.Specific;
		}

		protected override Traversal Process(BlockInfo bi, IList<IExpression> expressions)
		{
			// Enable variables are chosen in order. A block with both EN and ENO gets both. A
			// valid EN block gets EN, plus a result variable when it is last in its sequence and
			// has operator information. Any other EN block gets EN unless it is a comparison
			// operator.
			var en_and_eno = bi.En && bi.Eno;
			var operatorInformation = bi.OperatorInformation;
			if (en_and_eno)
			{
				_implVars.AddEnEno(bi.Id);
			}
			else if (bi.IsEnBlock && EnBlockValidUsage)
			{
				_implVars.AddEn(bi.Id);
				if (_bLastInSequence && bi.OperatorInformation != null)
					_implVars.Add(bi.Id);
			}
			else if (bi.En)
			{
				if (operatorInformation == null || !operatorInformation.IsComparisonOperator)
					_implVars.AddEn(bi.Id);
			}
			// Without a main output nothing carries the flow onward, so it counts as consumed.
			if (bi.MainOutputIndex == null)
				ClearExpression();
			// Operator calls get no output variables; every other call gets one per output from
			// FirstOutput on.
			if (bi.KindOfCall != KindOfCall.Operator)
				AddImplicitVariablesForOutputs(bi);
			return Traversal.Default;
		}

		protected override Traversal Process(StructuredTextBlock structuredTextBlock, IExpression expression)
		{
			// Every structured text block gets EN and ENO variables. If its output feeds an output
			// variable, the flow ends there and the walk stops; otherwise the default walk
			// continues with the flow set.
			var id = GetId(structuredTextBlock);
			_implVars.AddEnEno(id);
			SetDummyExpression();
			if (structuredTextBlock.Output.OutVariable != null)
			{
				ClearExpression();
				return Traversal.Specific;
			}
			return Traversal.Default;
		}

		protected override Traversal Process(Input input)
		{
			// The input's own sequence is visited first, so its variables come before the pin's
			// trigger.
			_lvs.AcceptVisitor(this, input.Sequence);
			Trigger(input, _expression);
			SetDummyExpression();
			return Traversal.Specific;
		}
		protected override Traversal Process(ParallelOpen parallelOpen)
		{
			var id = GetId(parallelOpen);
			// Only the first branch's flow survives. Each later non-empty branch that still has a
			// flow at its end gets a variable keyed by its branch id. Example: branches ending in
			// a contact, a coil and a contact keep the first flow, add nothing for the second and
			// add one variable for the third.
			_implVars.AddParallelOpen(id);
			// for each parallel branch add an implicit variable for the result of the branch
			var first = true;
			IExpression expr = null;
			foreach (var branch in parallelOpen.Branches)
			{
				// visit the branch of the parallel structure 
				_lvs.AcceptVisitor(this, branch);
				if (first)
				{
					expr = _expression;
					first = false;
				}
				else if (_expression != null && branch.Elements.Any())
				{
				    _implVars.Add(GetId(branch));
					ClearExpression();
				}
			}
			// Restores the first branch's flow, whatever the later branches left behind.
			_expression = expr;
			return Traversal.Specific;
		}

		protected override PELTELOR.ELREVIA.LadderObject.Visitor.Traversal Process(ParallelClosed parallelClosed, IExpression exprInput, IList<IExpression> expressions)
		{
			// A closed parallel always leaves a live flow behind it.
			SetDummyExpression();
			return Traversal.Default;
		}


		protected override Traversal Process(PELTELOR.ELREVIA.LadderObject.Sequence sequence)
		{
			// The flag is saved and restored so a nested sequence, such as a branch or an input,
			// leaves its caller's state unchanged.
			var lastInSequence = _bLastInSequence;
			_bLastInSequence = false;
			for (var i = 0; i < sequence.Elements.Length; i++)
			{
				if (i == sequence.Elements.Length - 1)//if last element in sequence
					_bLastInSequence = true;
				var element = sequence.Elements[i];
				// The index check runs first, so Elements[i + 1] is never read past the end. A
				// following coil or output variable marks the current element as feeding a sink.
				_bNextIsSink = !_bLastInSequence &&
							   (sequence.Elements[i + 1] is Coil ||
								sequence.Elements[i + 1] is OutVariable);
				_lvs.AcceptVisitor(this, element);
			}
			_bLastInSequence = lastInSequence;
			return Traversal.Specific;
		}

		#endregion

		#region LadderObjectVisitor

		private void AddImplicitVariablesForOutputs(BlockInfo bi)
		{
			for (var i = bi.FirstOutput; i < bi.Outputs.Length; i++)
			{
				var output = bi.Outputs[i];
				_implVars.Add(GetId(output));
			}
		}

		/// <summary>
		/// Writes the opening marker (true) of a pair; AfterVisitTrees writes the closing marker
		/// (false) under the same id.
		/// </summary>
		protected override void BeforeVisitTrees(ParallelClosed parallelClosed, IExpression exprInput)
		{
			var id = GetId(parallelClosed);
			_implVars.AddParallelBranch(id, true);
		}

		protected override void AfterVisitTrees(ParallelClosed parallelClosed, List<IExpression> expressions)
		{
			var id = GetId(parallelClosed);
			_implVars.AddParallelBranch(id, false);
		}

		private bool OwnerRequiresVarStaticScope
		{
			get
			{
				return _ownerObjectType == OwnerObjectType.Action ||
					   _ownerObjectType == OwnerObjectType.POUMethod ||
					   _ownerObjectType == OwnerObjectType.PropertyAccessor;
			}
		}
		protected override void Trigger(Operand operand)
		{
			// Operands without an edge need no variable, and transitions never get trigger
			// variables. The flag is true for a rising edge and false for any other edge.
			if (operand.Modifier.Edge != Edge.None)
			{
				long id = GetId(operand);
				if (_ownerObjectType != OwnerObjectType.Transition)
				{
					if (OwnerRequiresVarStaticScope)
					{
						_implStaticVars.AddTrigger(id, operand.Modifier.Edge == Edge.Rising);
						return;
					}
					_implVars.AddTrigger(id, operand.Modifier.Edge == Edge.Rising);
				}
			}
		}

		protected override IExpression Trigger(Operand operand, IExpression expression)
		{
		    Trigger(operand);
			// Only records the trigger; returns null because this provider builds no expression
			// from it.
			return null;
		}
		protected override void Trigger(Input input, IExpression expression)
		{
			// Uses the same scope rules as the operand overload, applied to the input pin's
			// modifier.
			var modifier = input.Pin.Modifier;
			if (modifier.Edge == Edge.None)
				return;
			var id = GetId(input);
			if (_ownerObjectType != OwnerObjectType.Transition)
			{
				if (OwnerRequiresVarStaticScope)
				{
					// trigger has to be evaluated again when the section is called again
					_implStaticVars.AddTrigger(id, modifier.Edge == Edge.Rising);
					return;
				}
				_implVars.AddTrigger(id, modifier.Edge == Edge.Rising);
			}
		}


		#endregion
	}
}

using System;
using System.Collections.Generic;
using System.Linq;
using PELTELOR.ELREVIA.LadderObject.Identification;
using PELTELOR.ELREVIA.LadderObject.Util;
using PELTELOR.ELREVIA.LadderObject.Visitor;

namespace PELTELOR.ELREVIA.LadderObject.Modification.Visitors
{
    /// <summary>
    ///  Base class for modification visitors.
    /// </summary>
    /// <remarks>
    ///  <para>
    ///   The purpose of this class is to handle all visitations and has the job of making sure that
    ///   all descendent classes cannot handling visitations directly.
    ///  </para>
    ///  <para>
    ///   The following describes a basic way of how instances of this class are expected to work:
    ///   <list type="number">
    ///    <item>
    ///     <description>
    ///      The ladder tree is traversed by using the visitor service and passing it a model and
    ///      a visitor instance.
    ///     </description>
    ///    </item>
    ///    <item>
    ///     <description>
    ///      The visitor service invokes the model's <see cref="AcceptVisitor" /> method, which
    ///      then calls <see cref="Visit(LadderDataModel)" /> on the visitor instance (which is
    ///      this one).
    ///     </description>
    ///    </item>
    ///    <item>
    ///     <description>
    ///      The <see cref="Visit(LadderDataModel)" /> method now invokes the visitor service on
    ///      each network it contains and the visitor service then calls
    ///      <see cref="Network.AcceptVisitor" />, which calls
    ///      <see cref="Visit(Network)" /> on the visitor (this one).
    ///     </description>
    ///    </item>
    ///    <item>
    ///     <description>
    ///      After traversing all elements in the tree, <see cref="Visit(LadderDataModel)" />
    ///      stores the modified tree in the visitor's <see cref="Result" /> property.
    ///     </description>
    ///    </item>
    ///   </list>
    ///  </para>
    ///  <para>
    ///   Subclasses must override the <see cref="PerformOperation(Network)" /> and
    ///   PerformOperation(<see cref="LadderDataModel" />)methods (all of them, because we cannot
    ///   know if at least one of them is implemented). This is the meat of the implementing class
    ///   and what ultimately distinguishes the implementing class. The <c>PerformOperation</c>
    ///   method should do what it is the job of the visitor, but keep in mind that it must return
    ///   a modified <em>copy</em> of the passed object. Don't modify original objects.
    ///  </para>
    ///  <para>
    ///   Subclasses can override the Map(...) method if they need to pass
    ///   information from the previous model's object to the modified object's child object. This
    ///   is for example used to keep an operand's comment.
    ///  </para>
    ///  <para>
    ///   Unless specified otherwise, this class only handles those models that are created by the
    ///   creation of the objects with AST (as is the case if you parsed the code with
    ///   <see cref="LadderCodeVisitor" />).
    ///  </para>
    /// </remarks>
    public abstract class ModificationVisitorBase : ILadderVisitor
    {
        /// <summary>
        ///  A dictionary that maps all replaced objects of the original model to the objects they have been
        ///  replaced with.
        /// </summary>
        public Dictionary<object, object> ReplacedObjects { get; } = new Dictionary<object, object>();

        /// <summary>
        ///  The identification model that was created for the passed model that is traversed.
        /// </summary>
        protected readonly IIdentificationModel _identificationModel;
        /// <summary>
        ///  The path to the target object upon which an operation is to be performed. This is without
        ///  path part.
        /// </summary>
        protected ILadderPath _targetPath;
        /// <summary>
        ///  The target path part.
        /// </summary>
        protected LadderPathPart _targetPart;
        /// <summary>
        ///  The target object that has been identified using the identification model.
        /// </summary>
        private object _targetObject;
        /// <summary>
        ///  The ladder visitor service.
        /// </summary>
        protected readonly ILadderVisitorService _lvs;
        /// <summary>
        ///  True if this is only a dry run.
        /// </summary>
        private readonly bool _dryRun;

        /// <summary>
        ///  Checks whether the traversal may start at all.
        /// </summary>
        /// <returns>True if the traversal may start.</returns>
        protected abstract bool CheckBeforeTraversal();

        /// <summary>
        ///  Checks whether the operation is to be performed on the object at the given path.
        /// </summary>
        /// <param name="path">The path of the visited object.</param>
        /// <param name="obj">The visited object.</param>
        /// <returns>True if the operation is to be performed on the object.</returns>
        protected abstract bool ShouldPerformOperation(ILadderPath path, object obj);

        /// <summary>
        ///  Performs the operation on the model.
        /// </summary>
        /// <param name="existingModel">The existing object.</param>
        /// <returns>The modified copy or null.</returns>
        protected abstract LadderDataModel PerformOperation(LadderDataModel existingModel);

        /// <summary>
        ///  Performs the operation on the network.
        /// </summary>
        /// <param name="existingNetwork">The existing object.</param>
        /// <returns>The modified copy or null.</returns>
        protected abstract Network PerformOperation(Network existingNetwork);

        /// <summary>
        ///  Performs the operation on the sequence.
        /// </summary>
        /// <param name="existingSequence">The existing object.</param>
        /// <returns>The modified copy or null.</returns>
        protected abstract Sequence PerformOperation(Sequence existingSequence);

        /// <summary>
        ///  Performs the operation on the contact.
        /// </summary>
        /// <param name="existingContact">The existing object.</param>
        /// <returns>The modified copy or null.</returns>
        protected abstract ILadderElement PerformOperation(Contact existingContact);

        /// <summary>
        ///  Performs the operation on the coil.
        /// </summary>
        /// <param name="existingCoil">The existing object.</param>
        /// <returns>The modified copy or null.</returns>
        protected abstract ILadderElement PerformOperation(Coil existingCoil);

        /// <summary>
        ///  Performs the operation on the block.
        /// </summary>
        /// <param name="existingBlock">The existing object.</param>
        /// <returns>The modified copy or null.</returns>
        protected abstract ILadderElement PerformOperation(Block existingBlock);

        /// <summary>
        ///  Performs the operation on the structured text block.
        /// </summary>
        /// <param name="existingStructuredTextBlock">The existing object.</param>
        /// <returns>The modified copy or null.</returns>
        protected abstract ILadderElement PerformOperation(StructuredTextBlock existingStructuredTextBlock);

        /// <summary>
        ///  Performs the operation on the jump.
        /// </summary>
        /// <param name="existingJump">The existing object.</param>
        /// <returns>The modified copy or null.</returns>
        protected abstract ILadderElement PerformOperation(Jump existingJump);

        /// <summary>
        ///  Performs the operation on the return.
        /// </summary>
        /// <param name="existingReturn">The existing object.</param>
        /// <returns>The modified copy or null.</returns>
        protected abstract ILadderElement PerformOperation(Return existingReturn);

        /// <summary>
        ///  Performs the operation on the inVariable.
        /// </summary>
        /// <param name="existingInVariable">The existing object.</param>
        /// <returns>The modified copy or null.</returns>
        protected abstract ILadderElement PerformOperation(InVariable existingInVariable);

        /// <summary>
        ///  Performs the operation on the outVariable.
        /// </summary>
        /// <param name="existingOutVariable">The existing object.</param>
        /// <returns>The modified copy or null.</returns>
        protected abstract ILadderElement PerformOperation(OutVariable existingOutVariable);

        /// <summary>
        ///  Performs the operation on the parallelOpen.
        /// </summary>
        /// <param name="existingParallelOpen">The existing object.</param>
        /// <returns>The modified copy or null.</returns>
        protected abstract ILadderElement PerformOperation(ParallelOpen existingParallelOpen);

        /// <summary>
        ///  Performs the operation on the parallelClosed.
        /// </summary>
        /// <param name="existingParallelClosed">The existing object.</param>
        /// <returns>The modified copy or null.</returns>
        protected abstract ILadderElement PerformOperation(ParallelClosed existingParallelClosed);

        /// <summary>
        ///  Performs the operation on the operand.
        /// </summary>
        /// <param name="existingOperand">The existing object.</param>
        /// <returns>The modified copy or null.</returns>
        protected abstract Operand PerformOperation(Operand existingOperand);

        /// <summary>
        ///  Performs the operation on the input.
        /// </summary>
        /// <param name="existingInput">The existing object.</param>
        /// <returns>The modified copy or null.</returns>
        protected abstract Input PerformOperation(Input existingInput);

        /// <summary>
        ///  Performs the operation on the output.
        /// </summary>
        /// <param name="existingOutput">The existing object.</param>
        /// <returns>The modified copy or null.</returns>
        protected abstract Output PerformOperation(Output existingOutput);

        /// <summary>
        ///  The previous contexts.
        /// </summary>
        private readonly Stack<Context> _contexts = new Stack<Context>();

        /// <summary>
        ///  Initializes a new instance.
        /// </summary>
        /// <param name="identificationModel">
        ///  The identification model of the model that is to be traversed (usually created be calling
        ///  <see cref="LadderDataModel.CreateIdentificationModel" />).
        /// </param>
        /// <param name="targetPath">The path of the target object on which the operation is performed.</param>
        /// <param name="lvs">The visitor service that is used for traversal.</param>
        /// <param name="dryRun">If true, the operation will only be simulated without actual performance.</param>
        protected ModificationVisitorBase(IIdentificationModel identificationModel, ILadderPath targetPath, ILadderVisitorService lvs, bool dryRun)
        {
            // All three dependencies are used in every visit, so a null would only surface later,
            // deep in the traversal.
            ExceptionUtil.VerifyNotNull(identificationModel, nameof(identificationModel));
            ExceptionUtil.VerifyNotNull(targetPath, nameof(targetPath));
            ExceptionUtil.VerifyNotNull(lvs, nameof(lvs));

            _identificationModel = identificationModel;
            _lvs = lvs;
            _dryRun = dryRun;

            // Init is also protected, so subclasses can retarget the same visitor instance.
            // ReplacedObjects and Success are not reset by it.
            this.Init(targetPath);
        }

        /// <summary>
        ///  (Re)initializes the target data.
        /// </summary>
        /// <param name="targetPath">The target path.</param>
        /// <exception cref="InvalidOperationException">The target object is not found in the identification model.</exception>
        protected void Init(ILadderPath targetPath)
        {
            // The target is looked up without its part. The part is kept separately so that
            // subclasses can tell, for example, which slot of the object is meant.
            _targetPath = targetPath.WithoutPart();
            _targetPart = targetPath.Part;
            // A path that cannot be resolved is rejected at construction time or when Init is
            // called again, rather than during traversal.
            _targetObject = _identificationModel.GetObject(_targetPath);

            if (_targetObject == null)
            {
                // The object stays unusable for traversal after this exception, because
                // _targetPath and _targetPart have already been overwritten.
                throw new InvalidOperationException($"Path {_targetPath} does not exist in the identification model.");
            }
        }

        /// <summary>
        ///  The result of the visitation. This is either null if the visitation failed or a not-null
        ///  modified model for success.
        /// </summary>
        public LadderDataModel Result { get; private set; }

        /// <summary>
        ///  True if the operation was successful.
        /// </summary>
        public bool Success { get; private set; }

        /// <summary>
        ///  The target object that has been identified using the model's
        ///  identification model.
        /// </summary>
        protected object TargetObject => _targetObject;

        /// <summary>
        ///  The target object that has been identified using the model's
        ///  identification model, if the target object is a <see cref="LadderDataModel" />.
        ///  Otherwise it's null.
        /// </summary>
        protected LadderDataModel TargetModel => _targetObject as LadderDataModel;

        /// <summary>
        ///  The target object that has been identified using the model's
        ///  identification model, if the target object is a <see cref="Network" />.
        ///  Otherwise it's null.
        /// </summary>
        protected Network TargetNetwork => _targetObject as Network;

        /// <summary>
        ///  The target object that has been identified using the model's
        ///  identification model, if the target object is a <see cref="Sequence" />.
        ///  Otherwise it's null.
        /// </summary>
        protected Sequence TargetSequence => _targetObject as Sequence;

        /// <summary>
        ///  The target object that has been identified using the model's
        ///  identification model, if the target is an <see cref="Operand" />. Otherwise it's null.
        /// </summary>
        protected Operand TargetOperand => _targetObject as Operand;

        /// <summary>
        ///  The target object that has been identified using the model's identification model,
        ///  if the target is a <see cref="ILadderElement" />. Otherwise it's null.
        /// </summary>
        protected ILadderElement TargetElement => _targetObject as ILadderElement;

        /// <summary>
        ///  This visits the model and a descendent class cannot directly override this method
        ///  (because this is the job of this class). Instead, a descendent class must implement the
        ///  appropriate <c>PerformOperation(...)</c> method.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <returns>The traversal pattern.</returns>
        /// <see cref="ILadderVisitor.Visit(LadderDataModel)" />
        public Traversal Visit(LadderDataModel model)
        {
            // When the precheck fails, nothing is visited, Result stays as it was, and Success is
            // not touched (false on a fresh instance).
            if (!CheckBeforeTraversal())
            {
                return Traversal.Stop;
            }

            // If we pass an empty model, we still count this operation as a success because
            // no failure occurred.
            Success = true;

            // The model is the root, so it is visited with an empty context stack. Its networks
            // push the first contexts.
            return CommonVisit(
                // Current object.
                model,

                // Perform operation.
                () => PerformOperation(model),

                // Visit subtree.
                () =>
                {
                    // Each network's copy or original lands in this model's context through
                    // Visit(Network). Their order follows model.Networks.
                    foreach (Network network in model.Networks)
                    {
                        _lvs.AcceptVisitor(this, network);
                    }
                },

                // Create modified object with new subtree.
                () =>
                {
                    // There could be no networks (if all were deleted).
                    var newModel = new LadderDataModel(CurrentContext.GetNetworks().ToArray());
                    // Map runs only for freshly built copies. A replacement returned by
                    // PerformOperation bypasses it.
                    Map(model, newModel);
                    return newModel;
                },

                // Store resulting modified object.
                m => Result = m
            );
        }

        /// <summary>
        ///  This visits the networks and a descendent class cannot directly override this method
        ///  (because this is the job of this class). Instead, a descendent class must implement the
        ///  appropriate <c>PerformOperation(...)</c> method.
        /// </summary>
        /// <param name="network">The network.</param>
        /// <returns>The traversal pattern.</returns>
        /// <see cref="ILadderVisitor.Visit(Network)" />
        public Traversal Visit(Network network)
        {
            // A network has exactly one sequence, and the sequence visit stores exactly one
            // Sequence into this context.
            return CommonVisit(
                // Current object.
                network,

                // Perform operation.
                () => PerformOperation(network),

                // Visit subtree.
                () =>
                {
                    _lvs.AcceptVisitor(this, network.Sequence);
                },

                // Create new object with new subtree.
                () =>
                {
                    // SingleOrDefault throws if the sequence visit stored more than one sequence.
                    // If Visit(Sequence) produced a null result, none was stored and this network
                    // yields null too, which ends the traversal as a failure.
                    Sequence newSequence = CurrentContext.GetSequences().SingleOrDefault();
                    if (newSequence == null)
                    {
                        return null;
                    }
                    // Only the sequence is rebuilt. Id, title, comment, label and the
                    // out-commented flag are carried over unchanged.
                    var newNetwork = new Network
                    (
                        network.Id,
                        network.Title,
                        network.Comment,
                        network.Label,
                        network.OutCommented,
                        newSequence
                    );
                    Map(network, newNetwork);
                    return newNetwork;
                },

                // Store intermediate result.
                n => CurrentContext.Put(n)
            );
        }

        /// <summary>
        ///  This visits the sequences and a descendent class cannot directly override this method
        ///  (because this is the job of this class). Instead, a descendent class must implement the
        ///  appropriate <c>PerformOperation(...)</c> method.
        /// </summary>
        /// <param name="seq">The sequence.</param>
        /// <returns>The traversal pattern.</returns>
        /// <see cref="ILadderVisitor.Visit(Sequence)" />
        public Traversal Visit(Sequence seq)
        {
            // Elements are visited in sequence order. Each one adds zero, one or (for a flattened
            // parallel) several elements to this context.
            return CommonVisit(
                // Current object.
                seq,

                // Perform operation.
                () => PerformOperation(seq),

                // Visit subtree.
                () =>
                {
                    foreach (ILadderElement element in seq.Elements)
                    {
                        _lvs.AcceptVisitor(this, element);
                    }
                },

                // Create new object with new subtree.
                () =>
                {
                    IEnumerable<ILadderElement> elements = CurrentContext.GetElements();
                    // A sequence whose elements were all deleted or flattened away becomes the
                    // shared Sequence.Void instead of an empty new sequence.
                    var newSeq = elements.Any()
                        ? new Sequence(elements.ToArray())
                        : Sequence.Void;
                    Map(seq, newSeq);
                    return newSeq;
                },

                // Store intermediate result.
                s => CurrentContext.Put(s)
            );
        }

        /// <summary>
        ///  This visits the operands and a descendent class cannot directly override this method
        ///  (because this is the job of this class). Instead, a descendent class must implement the
        ///  appropriate <c>PerformOperation(...)</c> method.
        /// </summary>
        /// <param name="operand">The operand.</param>
        /// <returns>The traversal pattern.</returns>
        /// <see cref="ILadderVisitor.Visit(Operand)" />
        public Traversal Visit(Operand operand)
        {
            // The operand is a leaf. When it lies on the path to the target, it is still copied so
            // that the copy can carry mapped data such as a comment.
            return CommonVisit(
                // Current object.
                operand,

                // Perform operation.
                () => PerformOperation(operand),

                // Visit subtree.
                () =>
                {
                    // Operands never have sub-elements.
                },

                // Create new object with new subtree.
                () =>
                {
                    // Expression, comment and modifier are copied as they are. Anything else must
                    // be carried over by overriding Map.
                    var newOperand = new Operand(operand.Expression, operand.Comment, operand.Modifier);
                    Map(operand, newOperand);
                    return newOperand;
                },

                // Store intermediate result.
                o => CurrentContext.Put(o)
            );
        }

        /// <summary>
        ///  This visits the contacts and a descendent class cannot directly override this method
        ///  (because this is the job of this class). Instead, a descendent class must implement the
        ///  appropriate <c>PerformOperation(...)</c> method.
        /// </summary>
        /// <param name="contact">The contact.</param>
        /// <returns>The traversal pattern.</returns>
        /// <see cref="ILadderVisitor.Visit(Contact)" />
        public Traversal Visit(Contact contact)
        {
            return CommonVisit<ILadderElement>(
                // Current object.
                contact,

                // Perform operation.
                () => PerformOperation(contact),

                // Visit subtree.
                () =>
                {
                    // The contact's single operand is stored in this context. Context.Put(Operand)
                    // throws if a second one arrives.
                    _lvs.AcceptVisitor(this, contact.Operand);
                },

                // Create new object with new subtree.
                () =>
                {
                    // GetOperand throws if the operand visit stored nothing, so a contact can
                    // never be rebuilt without an operand.
                    var newContact = new Contact(CurrentContext.GetOperand());
                    Map(contact, newContact);
                    return newContact;
                },

                // Store intermediate result.
                c => CurrentContext.Put(c)
            );
        }

        /// <summary>
        ///  This visits the coils and a descendent class cannot directly override this method
        ///  (because this is the job of this class). Instead, a descendent class must implement the
        ///  appropriate <c>PerformOperation(...)</c> method.
        /// </summary>
        /// <param name="coil">The coil.</param>
        /// <returns>The traversal pattern.</returns>
        /// <see cref="ILadderVisitor.Visit(Coil)" />
        public Traversal Visit(Coil coil)
        {
            return CommonVisit<ILadderElement>(
                // Current object.
                coil,

                // Perform operation.
                () => PerformOperation(coil),

                // Visit subtree.
                () =>
                {
                    _lvs.AcceptVisitor(this, coil.Operand);
                },

                // Create new object with new subtree.
                () =>
                {
                    // This follows the same rule as the contact: exactly one operand must have
                    // been stored by the operand visit.
                    var newCoil = new Coil(CurrentContext.GetOperand());
                    Map(coil, newCoil);
                    return newCoil;
                },

                // Store intermediate result.
                c => CurrentContext.Put(c)
            );
        }

        /// <summary>
        ///  This visits the blocks and a descendent class cannot directly override this method
        ///  (because this is the job of this class). Instead, a descendent class must implement the
        ///  appropriate <c>PerformOperation(...)</c> method.
        /// </summary>
        /// <param name="block">The block.</param>
        /// <returns>The traversal pattern.</returns>
        /// <see cref="ILadderVisitor.Visit(Block)" />
        public Traversal Visit(Block block)
        {
            return CommonVisit<ILadderElement>(
                // Current object.
                block,

                // Perform operation.
                () => PerformOperation(block),

                // Visit subtree.
                () =>
                {
                    // The instance operand is visited first. The inputs and outputs then fill
                    // their own lists in the same context, so their order is kept.
                    _lvs.AcceptVisitor(this, block.Instance);

                    foreach (Input input in block.Inputs)
                    {
                        _lvs.AcceptVisitor(this, input);
                    }

                    foreach (Output output in block.Outputs)
                    {
                        _lvs.AcceptVisitor(this, output);
                    }
                },

                // Create new object with new subtree.
                () =>
                {
                    // The instance is the only operand a block stores. Operands inside input
                    // sequences are stored in deeper contexts.
                    Operand operand = CurrentContext.GetOperand();
                    Input[] inputs = CurrentContext.GetInputs().ToArray();
                    Output[] outputs = CurrentContext.GetOutputs().ToArray();
                    // Block type, call type and the En and Eno values are taken over unchanged.
                    // Only the instance, inputs and outputs come from the subtree.
                    var newBlock = new Block(block.BlockType, operand, block.CallType, inputs, outputs, block.En, block.Eno);
                    Map(block, newBlock);
                    return newBlock;
                },

                // Store intermediate result.
                b => CurrentContext.Put(b)
            );
        }

        /// <summary>
        ///  This visits the block and a descendent class cannot directly override this method
        ///  (because this is the job of this class). Instead, a descendent class must implement the
        ///  appropriate <c>PerformOperation(...)</c> method.
        /// </summary>
        /// <param name="structuredTextBlock">The structured text block.</param>
        /// <returns>The traversal pattern.</returns>
        /// <see cref="ILadderVisitor.Visit(StructuredTextBlock)" />
        public Traversal Visit(StructuredTextBlock structuredTextBlock)
        {
            return CommonVisit<ILadderElement>(
                // Current object.
                structuredTextBlock,

                // Perform operation.
                () => PerformOperation(structuredTextBlock),

                // Visit subtree.
                () =>
                {
                    // Input and Output are visited unconditionally, so neither may be null on a
                    // structured text block that lies on the target path.
                    _lvs.AcceptVisitor(this, structuredTextBlock.Input);
                    _lvs.AcceptVisitor(this, structuredTextBlock.Output);
                },

                // Create new object with new subtree.
                () =>
                {
                    Input[] inputs = CurrentContext.GetInputs().ToArray();
                    Output[] outputs = CurrentContext.GetOutputs().ToArray();
                    // Only the first input and output are used. If a visit stored none, null is
                    // passed to the constructor.
                    var newBlock = new StructuredTextBlock(
                        structuredTextBlock.Code,
                        inputs.Any() ? inputs.First() : null,
                        outputs.Any() ? outputs.First() : null
                    );
                    Map(structuredTextBlock, newBlock);
                    return newBlock;
                },

                // Store intermediate result.
                b => CurrentContext.Put(b)
            );
        }

        /// <summary>
        ///  This visits the jumps and a descendent class cannot directly override this method
        ///  (because this is the job of this class). Instead, a descendent class must implement the
        ///  appropriate <c>PerformOperation(...)</c> method.
        /// </summary>
        /// <param name="jump">The jump.</param>
        /// <returns>The traversal pattern.</returns>
        /// <see cref="ILadderVisitor.Visit(Jump)" />
        public Traversal Visit(Jump jump)
        {
            return CommonVisit<ILadderElement>(
                // Current object.
                jump,

                // Perform operation.
                () => PerformOperation(jump),

                // Visit subtree.
                () =>
                {
                    // Jumps have no subtree.
                },

                // Create new object with new subtree.
                () =>
                {
                    // Target and negation are taken over. A jump has no children, so this copy
                    // exists only so that Map can run.
                    var newJump = new Jump(jump.Target, jump.Negation);
                    Map(jump, newJump);
                    return newJump;
                },

                // Store intermediate result.
                j => CurrentContext.Put(j)
            );
        }

        /// <summary>
        ///  This visits the returns and a descendent class cannot directly override this method
        ///  (because this is the job of this class). Instead, a descendent class must implement the
        ///  appropriate <c>PerformOperation(...)</c> method.
        /// </summary>
        /// <param name="ret">The return.</param>
        /// <returns>The traversal pattern.</returns>
        /// <see cref="ILadderVisitor.Visit(Return)" />
        public Traversal Visit(Return ret)
        {
            return CommonVisit<ILadderElement>(
                // Current object.
                ret,

                // Perform operation.
                () => PerformOperation(ret),

                // Visit subtree.
                () =>
                {
                    // Returns have no subtree.
                },

                // Create new object with new subtree.
                () =>
                {
                    // Only the negation is carried over. Any other data must be carried over by
                    // overriding Map.
                    var newReturn = new Return(ret.Negation);
                    Map(ret, newReturn);
                    return newReturn;
                },

                // Store intermediate result.
                r => CurrentContext.Put(r)
            );
        }

        /// <summary>
        ///  This visits the inVariables and a descendent class cannot directly override this method
        ///  (because this is the job of this class). Instead, a descendent class must implement the
        ///  appropriate <c>PerformOperation(...)</c> method.
        /// </summary>
        /// <param name="inVariable">The inVariable.</param>
        /// <returns>The traversal pattern.</returns>
        /// <see cref="ILadderVisitor.Visit(InVariable)" />
        public Traversal Visit(InVariable inVariable)
        {
            return CommonVisit<ILadderElement>(
                // Current object.
                inVariable,

                // Perform operation.
                () => PerformOperation(inVariable),

                // Visit subtree.
                () =>
                {
                    // This follows the same single-operand rule as contacts and coils. A second
                    // operand in one context throws.
                    _lvs.AcceptVisitor(this, inVariable.Operand);
                },

                // Create new object with new subtree.
                () =>
                {
                    var newInVariable = new InVariable(CurrentContext.GetOperand());
                    Map(inVariable, newInVariable);
                    return newInVariable;
                },

                // Store intermediate result.
                i => CurrentContext.Put(i)
            );
        }

        /// <summary>
        ///  This visits the outVariables and a descendent class cannot directly override this method
        ///  (because this is the job of this class). Instead, a descendent class must implement the
        ///  appropriate <c>PerformOperation(...)</c> method.
        /// </summary>
        /// <param name="outVariable">The outVariable.</param>
        /// <returns>The traversal pattern.</returns>
        /// <see cref="ILadderVisitor.Visit(OutVariable)" />
        public Traversal Visit(OutVariable outVariable)
        {
            return CommonVisit<ILadderElement>(
                // Current object.
                outVariable,

                // Perform operation.
                () => PerformOperation(outVariable),

                // Visit subtree.
                () =>
                {
                    _lvs.AcceptVisitor(this, outVariable.Operand);
                },

                // Create new object with new subtree.
                () =>
                {
                    // The new OutVariable is stored as an element, which Visit(Output) later picks
                    // out with OfType.
                    var newOutVariable = new OutVariable(CurrentContext.GetOperand());
                    Map(outVariable, newOutVariable);
                    return newOutVariable;
                },

                // Store intermediate result.
                o => CurrentContext.Put(o)
            );
        }

        /// <summary>
        ///  This visits the parallelOpens and a descendent class cannot directly override this method
        ///  (because this is the job of this class). Instead, a descendent class must implement the
        ///  appropriate <c>PerformOperation(...)</c> method.
        /// </summary>
        /// <param name="parallelOpen">The parallelOpen.</param>
        /// <returns>The traversal pattern.</returns>
        /// <see cref="ILadderVisitor.Visit(ParallelOpen)" />
        public Traversal Visit(ParallelOpen parallelOpen)
        {
            return CommonVisit<ILadderElement>(
                // Current object.
                parallelOpen,

                // Perform operation.
                () => PerformOperation(parallelOpen),

                // Visit subtree.
                () =>
                {
                    // Each branch is visited as a Sequence, so each adds exactly one entry to
                    // GetSequences, possibly Sequence.Void.
                    foreach (Sequence branch in parallelOpen.Branches)
                    {
                        _lvs.AcceptVisitor(this, branch);
                    }
                },

                // Create new object with new subtree.
                () =>
                {
                    // The sequences arrive in branch order. ShouldAllowEmptyNewBranch relies on
                    // this when it checks the first entry.
                    IEnumerable<Sequence> sequences = CurrentContext.GetSequences();
                    // A branch that became empty, for example because all of its elements were
                    // deleted, is dropped here. ShouldAllowEmptyNewBranch may put back one leading
                    // empty branch.
                    IEnumerable<Sequence> newSequences = sequences.Where(branch => branch.Elements.Any());
                    IEnumerable<Sequence> newBranches;
                    // The out value replaces the filtered list only when true is returned.
                    // Otherwise the filtered list is used as it is.
                    if (ShouldAllowEmptyNewBranch(newSequences, sequences, out newBranches))
                    {
                        newSequences = newBranches;
                    }
                    var newParallelOpen = new ParallelOpen(newSequences.ToArray());
                    Map(parallelOpen, newParallelOpen);
                    return newParallelOpen;
                },

                // Store intermediate result.
                // Remember that a ParallelOpen can only reside in the 2nd branch of a ParallelClosed,
                // therefore we need to flatten it.
                p =>
                {
                    var po = p as ParallelOpen;
                    // A parallel with a single remaining branch is no parallel at all. Its
                    // elements are spliced directly into the enclosing element list, in order,
                    // instead of being nested.
                    if (po != null && po.Branches.Length == 1)
                    {
                        // Flattening also happens for a ParallelOpen that the subclass returned
                        // from PerformOperation, not only for copies built from the subtree.
                        foreach (ILadderElement element in po.Branches[0].Elements)
                        {
                            CurrentContext.Put(element);
                        }
                    }
                    else
                    {
                        // Zero branches, two or more branches, or a result that is not a
                        // ParallelOpen are stored unchanged.
                        CurrentContext.Put(p);
                    }
                }
            );
        }

        /// <summary>
        ///  This visits the parallelCloseds and a descendent class cannot directly override this method
        ///  (because this is the job of this class). Instead, a descendent class must implement the
        ///  appropriate <c>PerformOperation(...)</c> method.
        /// </summary>
        /// <param name="parallelClosed">The parallelClosed.</param>
        /// <returns>The traversal pattern.</returns>
        /// <see cref="ILadderVisitor.Visit(ParallelClosed)" />
        public Traversal Visit(ParallelClosed parallelClosed)
        {
            return CommonVisit<ILadderElement>(
                // Current object.
                parallelClosed,

                // Perform operation.
                () => PerformOperation(parallelClosed),

                // Visit subtree.
                () =>
                {
                    foreach (Sequence branch in parallelClosed.Branches)
                    {
                        _lvs.AcceptVisitor(this, branch);
                    }
                },

                // Create new object with new subtree.
                () =>
                {
                    // Unlike ParallelOpen, every empty branch is dropped here, with no leading
                    // empty placeholder kept.
                    var newParallelClosed = new ParallelClosed(CurrentContext.GetSequences().Where(branch => branch.Elements.Any()).ToArray());
                    Map(parallelClosed, newParallelClosed);
                    return newParallelClosed;
                },

                // Store intermediate result.
                // Remember that a ParallelClosed can only reside in the 2nd branch of a ParallelClosed,
                // therefore we need to flatten it.
                p =>
                {
                    var pc = p as ParallelClosed;
                    // This uses the same single-branch flattening as ParallelOpen. A one-branch
                    // result becomes inline elements of the enclosing sequence.
                    if (pc != null && pc.Branches.Length == 1)
                    {
                        foreach (ILadderElement element in pc.Branches[0].Elements)
                        {
                            CurrentContext.Put(element);
                        }
                    }
                    else
                    {
                        CurrentContext.Put(p);
                    }
                }
            );
        }

        /// <summary>
        ///  This visits the inputs and a descendent class cannot directly override this method
        ///  (because this is the job of this class). Instead, a descendent class must implement the
        ///  appropriate <c>PerformOperation(...)</c> method.
        /// </summary>
        /// <param name="input">The input.</param>
        /// <returns>The traversal pattern.</returns>
        /// <see cref="ILadderVisitor.Visit(Input)" />
        public Traversal Visit(Input input)
        {
            return CommonVisit(
                // Current object.
                input,

                // Perform operation.
                () => PerformOperation(input),

                // Visit subtree.
                () =>
                {
                    // The input's sequence stores exactly one Sequence here, which the Single call
                    // below depends on.
                    _lvs.AcceptVisitor(this, input.Sequence);
                },

                // Create new object with new subtree.
                () =>
                {
                    // Single throws if zero or more than one sequence was stored in this context.
                    Sequence sequence = CurrentContext.GetSequences().Single();
                    var newInput = new Input(input.Pin, sequence);
                    Map(input, newInput);
                    return newInput;
                },

                // Store intermediate result.
                i => CurrentContext.Put(i)
            );
        }

        /// <summary>
        ///  This visits the outputs and a descendent class cannot directly override this method
        ///  (because this is the job of this class). Instead, a descendent class must implement the
        ///  appropriate <c>PerformOperation(...)</c> method.
        /// </summary>
        /// <param name="output">The output.</param>
        /// <returns>The traversal pattern.</returns>
        /// <see cref="ILadderVisitor.Visit(Output)" />
        public Traversal Visit(Output output)
        {
            return CommonVisit(
                // Current object.
                output,

                // Perform operation.
                () => PerformOperation(output),

                // Visit subtree.
                () =>
                {
                    // An output without an OutVariable has no subtree. It is passed on as the
                    // original object below.
                    if (output.OutVariable != null)
                    {
                        _lvs.AcceptVisitor(this, output.OutVariable);
                    }
                },

                // Create new object with new subtree.
                () =>
                {
                    Output newOutput;
                    if (output.OutVariable != null)
                    {
                        // Single requires exactly one OutVariable among the stored elements. Two,
                        // or none, throw.
                        OutVariable newOutVariable = CurrentContext.GetElements().OfType<OutVariable>().Single();
                        newOutput = new Output(output.Pin, newOutVariable);
                    }
                    else
                    {
                        // The original output is reused instead of being copied, yet Map is still
                        // called with the same object as both arguments.
                        newOutput = output;
                    }
                    Map(output, newOutput);
                    return newOutput;
                },

                // Store intermediate result.
                o => CurrentContext.Put(o)
            );
        }

        /// <summary>
        ///  Can be overridden by a descendent class in order to map additional data
        ///  from the <paramref name="existingModel" /> to <paramref name="newModel" />.
        /// </summary>
        /// <param name="existingModel">The existing object.</param>
        /// <param name="newModel">The newly modified object.</param>
        protected virtual void Map(LadderDataModel existingModel, LadderDataModel newModel)
        {
        }

        /// <summary>
        ///  Can be overridden by a descendent class in order to map additional data
        ///  from the <paramref name="existingNetwork" /> to <paramref name="newNetwork" />.
        /// </summary>
        /// <param name="existingNetwork">The existing object.</param>
        /// <param name="newNetwork">The newly modified object.</param>
        protected virtual void Map(Network existingNetwork, Network newNetwork)
        {
        }

        /// <summary>
        ///  Can be overridden by a descendent class in order to map additional data
        ///  from the <paramref name="existingSequence" /> to <paramref name="newSequence" />.
        /// </summary>
        /// <param name="existingSequence">The existing object.</param>
        /// <param name="newSequence">The newly modified object.</param>
        protected virtual void Map(Sequence existingSequence, Sequence newSequence)
        {
        }

        /// <summary>
        ///  Can be overridden by a descendent class in order to map additional data
        ///  from the <paramref name="existingContact" /> to <paramref name="newContact" />.
        /// </summary>
        /// <param name="existingContact">The existing object.</param>
        /// <param name="newContact">The newly modified object.</param>
        protected virtual void Map(Contact existingContact, Contact newContact)
        {
        }

        /// <summary>
        ///  Can be overridden by a descendent class in order to map additional data
        ///  from the <paramref name="existingCoil" /> to <paramref name="newCoil" />.
        /// </summary>
        /// <param name="existingCoil">The existing object.</param>
        /// <param name="newCoil">The newly modified object.</param>
        protected virtual void Map(Coil existingCoil, Coil newCoil)
        {
        }

        /// <summary>
        ///  Can be overridden by a descendent class in order to map additional data
        ///  from the <paramref name="existingBlock" /> to <paramref name="newBlock" />.
        /// </summary>
        /// <param name="existingBlock">The existing object.</param>
        /// <param name="newBlock">The newly modified object.</param>
        protected virtual void Map(Block existingBlock, Block newBlock)
        {
        }

        /// <summary>
        ///  Can be overridden by a descendent class in order to map additional data
        ///  from the <paramref name="existingStructuredTextBlock" /> to <paramref name="newStructuredTextBlock" />.
        /// </summary>
        /// <param name="existingStructuredTextBlock">The existing object.</param>
        /// <param name="newStructuredTextBlock">The newly modified object.</param>
        protected virtual void Map(StructuredTextBlock existingStructuredTextBlock, StructuredTextBlock newStructuredTextBlock)
        {
        }

        /// <summary>
        ///  Can be overridden by a descendent class in order to map additional data
        ///  from the <paramref name="existingJump" /> to <paramref name="newJump" />.
        /// </summary>
        /// <param name="existingJump">The existing object.</param>
        /// <param name="newJump">The newly modified object.</param>
        protected virtual void Map(Jump existingJump, Jump newJump)
        {
        }

        /// <summary>
        ///  Can be overridden by a descendent class in order to map additional data
        ///  from the <paramref name="existingReturn" /> to <paramref name="newReturn" />.
        /// </summary>
        /// <param name="existingReturn">The existing object.</param>
        /// <param name="newReturn">The newly modified object.</param>
        protected virtual void Map(Return existingReturn, Return newReturn)
        {
        }

        /// <summary>
        ///  Can be overridden by a descendent class in order to map additional data
        ///  from the <paramref name="existingInVariable" /> to <paramref name="newInVariable" />.
        /// </summary>
        /// <param name="existingInVariable">The existing object.</param>
        /// <param name="newInVariable">The newly modified object.</param>
        protected virtual void Map(InVariable existingInVariable, InVariable newInVariable)
        {
        }

        /// <summary>
        ///  Can be overridden by a descendent class in order to map additional data
        ///  from the <paramref name="existingOutVariable" /> to <paramref name="newOutVariable" />.
        /// </summary>
        /// <param name="existingOutVariable">The existing object.</param>
        /// <param name="newOutVariable">The newly modified object.</param>
        protected virtual void Map(OutVariable existingOutVariable, OutVariable newOutVariable)
        {
        }

        /// <summary>
        ///  Can be overridden by a descendent class in order to map additional data
        ///  from the <paramref name="existingParallelOpen" /> to <paramref name="newParallelOpen" />.
        /// </summary>
        /// <param name="existingParallelOpen">The existing object.</param>
        /// <param name="newParallelOpen">The newly modified object.</param>
        protected virtual void Map(ParallelOpen existingParallelOpen, ParallelOpen newParallelOpen)
        {
        }

        /// <summary>
        ///  Can be overridden by a descendent class in order to map additional data
        ///  from the <paramref name="existingParallelClosed" /> to <paramref name="newParallelClosed" />.
        /// </summary>
        /// <param name="existingParallelClosed">The existing object.</param>
        /// <param name="newParallelClosed">The newly modified object.</param>
        protected virtual void Map(ParallelClosed existingParallelClosed, ParallelClosed newParallelClosed)
        {
        }

        /// <summary>
        ///  Can be overridden by a descendent class in order to map additional data
        ///  from the <paramref name="existingOperand" /> to <paramref name="newOperand" />.
        /// </summary>
        /// <param name="existingOperand">The existing object.</param>
        /// <param name="newOperand">The newly modified object.</param>
        protected virtual void Map(Operand existingOperand, Operand newOperand)
        {
        }

        /// <summary>
        ///  Can be overridden by a descendent class in order to map additional data
        ///  from the <paramref name="existingInput" /> to <paramref name="newInput" />.
        /// </summary>
        /// <param name="existingInput">The existing object.</param>
        /// <param name="newInput">The newly modified object.</param>
        protected virtual void Map(Input existingInput, Input newInput)
        {
        }

        /// <summary>
        ///  Can be overridden by a descendent class in order to map additional data
        ///  from the <paramref name="existingOutput" /> to <paramref name="newOutput" />.
        /// </summary>
        /// <param name="existingOutput">The existing object.</param>
        /// <param name="newOutput">The newly modified object.</param>
        protected virtual void Map(Output existingOutput, Output newOutput)
        {
        }

        /// <summary>
        ///  The implementation of the actual visitation.
        /// </summary>
        /// <typeparam name="T">The type of the <paramref name="obj" />.</typeparam>
        /// <param name="obj">The object to be visited.</param>
        /// <param name="performOperation">
        ///  A function that returns the new object after applying the
        ///  modification operation or null if no modification occurred.
        /// </param>
        /// <param name="visitSubtree">An action to visit the element's subtree.</param>
        /// <param name="createSubtree">A function that creates a new object with the new subtree.</param>
        /// <param name="storeIntermediateResult">An action to store the resulting intermediate result.</param>
        /// <returns>The traversal pattern.</returns>
        private Traversal CommonVisit<T>(T obj, Func<T> performOperation, Action visitSubtree, Func<T> createSubtree, Action<T> storeIntermediateResult)
        {
            // Every visited object must be known to the identification model. The assert only
            // fires in debug builds, so in release a null path goes on into ShouldPerformOperation
            // and IsDescendantOf.
            ILadderPath path = _identificationModel.GetPath(obj);
            System.Diagnostics.Debug.Assert(path != null);

            // Push a new context.
            _contexts.Push(new Context());

            // The result has the same type as the visited object, so the parent can collect it in
            // the matching list of its context.
            T result;

            // The subclass decides here whether this object is the target. If it is, the
            // subclass's copy replaces the whole subtree and the children are not visited.
            if (ShouldPerformOperation(path, obj))
            {
                // A null return means the object is deleted or the operation failed. Both end the
                // traversal below and mark it as failed.
                result = performOperation();
            }
            else if (_targetPath.IsDescendantOf(path))
            {
                // The current object is an ancestor of the target, we need to copy this
                // object and can do so, because so far no change has occurred anywhere
                // in the tree. Also the element's path has not changed
                // (it would only if a sibling element had been deleted)
                // We now create a copy by encapsulating copies of the subtree.
                visitSubtree();

                // If this is only a dry run, we don't copy the subtree.
                result = _dryRun ? obj : createSubtree();
            }
            else
            {
                // Non-identified and not an ancestor of the target means
                // we don't need to copy this object, because no changes
                // occurred (and no others will occur) here. We don't even
                // need to visit the subtree because of that.
                result = obj;
            }

            // Pop context.
            _contexts.Pop();

            // If we stopped traversal due to deletion, we cannot verify that
            // the operation was successful, since we didn't even reach the target,
            // therefore we need to treat this as a failure.
            if (result != null)
            {
                // This runs after the pop, so CurrentContext is now the parent's context. That is
                // how each child hands its copy up to its parent. For the model there is no parent
                // context, so Result is assigned instead.
                storeIntermediateResult(result);

                // The surrounding loops call AcceptVisitor for every child regardless of this
                // value. The result is what the visitor service reports back.
                return Traversal.Specific;
            }

            // Success is set to true at the start of Visit(LadderDataModel), so a single null
            // anywhere in the tree turns the whole run into a failure.
            Success = false;

            // Result is only assigned when the model level itself produces a non-null object.
            return Traversal.Stop;
        }

        /// <summary>
        ///  Checks whether a new branch should be allowed to be empty after the visitation.
        /// </summary>
        /// <param name="branches">The new branches; now containing elements.</param>
        /// <param name="sequences">ALl original sequences.</param>
        /// <param name="newBranches">The new branches if true is returned.</param>
        private bool ShouldAllowEmptyNewBranch(IEnumerable<Sequence> branches, IEnumerable<Sequence> sequences, out IEnumerable<Sequence> newBranches)
        {
            // The out value is only meaningful when the method returns true.
            newBranches = null;
            // If every branch is empty, no empty placeholder is kept, and the caller builds the
            // ParallelOpen from no branches.
            if (!branches.Any())
            {
                return false;
            }
            // HINT: The "+ 1" because there always is at least one empty branch.
            if (sequences.Count() >= branches.Count() + 1 && sequences.QuickFirst().IsEmpty())
            {
                // Example: sequences [Void, A, B] and non-empty branches [A, B] give 3 >= 2 + 1
                // with an empty first entry, so the result is [Void, A, B]. With sequences [A,
                // Void, B], the first entry is not empty, so the empty branch is dropped and [A,
                // B] is used.
                newBranches = (new Sequence[] { Sequence.Void }).Concat(branches);
                // Only a leading empty branch is restored. Empty branches in any other position
                // are still removed.
                return true;
            }
            return false;
        }

        /// <summary>
        ///  The current context.
        /// </summary>
        private Context CurrentContext => _contexts.Peek();

        /// <summary>
        ///  Splits the block into its own sequence retaining the elements in
        ///  <paramref name="existingElements" /> and the <paramref name="newSequence" /> (except
        ///  for at most the first element (which is the block).
        /// </summary>
        /// <param name="newSequence">The new sequence.</param>
        /// <param name="existingElements">The existing elements.</param>
        /// <param name="index">The index of the block within the new sequence.</param>
        /// <returns>
        ///  The new sequence where the block is its own sequence at the start followed by
        ///  <paramref name="newSequence" /> and then by <paramref name="existingElements" />.
        ///  If this is not possible (for example because the block's main input is fed by one, this
        ///  returns null.
        /// </returns>
        protected Sequence SplitBlock(Sequence newSequence, IEnumerable<ILadderElement> existingElements, int index)
        {
            // Get the block.
            var block = newSequence.Elements.QuickFirst() as Block;
            // The caller must put the block first in newSequence. In release builds, a non-block
            // first element leads to a NullReferenceException below.
            System.Diagnostics.Debug.Assert(block != null);

            // This list stays empty for a block without inputs, so the rebuilt block then has no
            // inputs either.
            var inputs = new List<Input>();

            // newBlock is assigned once the inputs have been decided.
            Block newBlock;

            // We need to create a new main input if this block has inputs.
            if (block.Inputs.Length > 0)
            {
                // Get the main input.
                int mainInputIndex = block.GetMainInputIndex().GetValueOrDefault();

                // Now create a new sequence - this is what will be the target of the main input.
                Sequence mainInputSequence = existingElements.Any()
                    ? new Sequence(existingElements.Take(index).ToArray())
                    : Sequence.Void;

                // If this sequence is not valid (because it's incomplete), we cannot
                // connect the block to it.
                if (!mainInputSequence.IsValid())
                {
                    // An incomplete feeding sequence means the split is refused. Callers receive
                    // null, which, if returned from PerformOperation, ends the traversal as a
                    // failure.
                    return null;
                }

                // Every input keeps its pin. Only the main input gets the elements in front of the
                // block, and the others are simplified.
                for (int i = 0; i < block.Inputs.Length; i++)
                {
                    // If GetMainInputIndex yields no value, index 0 is used as the main input.
                    Pin pin = block.Inputs[i].Pin;
                    // Example: with existingElements [a, b, c] and index 2, the main input gets
                    // [a, b], and c follows the block in the result.
                    Sequence sequence = (i == mainInputIndex ? mainInputSequence : block.Inputs[i].GetSimplifiedBlockInputSequence());
                    inputs.Add(new Input(pin, sequence));
                }
            }
            else if (new Sequence(existingElements.Take(index).ToArray()).Elements.Any()) // We just don't care whether the network is complete if this block has no inputs (meaning: It's a source-only block).
            {
                // A block without inputs cannot take the preceding elements. If any exist at
                // positions before index, the split is refused.
                return null;
            }

            // Outputs, instance and the remaining block data are reused from the original block.
            newBlock = new Block(block.BlockType, block.Instance, block.CallType, inputs.ToArray(), block.Outputs, block.En, block.Eno);

            // Memorize the replacement.
            this.ReplacedObjects[block] = newBlock;

            // Result order: the new block, then the rest of newSequence after its first element,
            // then existingElements from index on. With [a, b, c], index 2 and newSequence [B, x],
            // this gives [B', x, c].
            return new Sequence(
                new ILadderElement[] { newBlock }
                .Concat(newSequence.Elements.Skip(1))
                .Concat(existingElements.Skip(index))
                .ToArray()
            );
        }

        /// <summary>
        ///  Splits the structured text block into its own sequence retaining the elements in
        ///  <paramref name="existingElements" /> and the <paramref name="newSequence" /> (except
        ///  for at most the first element (which is the block).
        /// </summary>
        /// <param name="newSequence">The new sequence.</param>
        /// <param name="existingElements">The existing elements.</param>
        /// <param name="index">The index of the block within the new sequence.</param>
        /// <returns>
        ///  The new sequence where the structured text block is its own sequence at the start followed by
        ///  <paramref name="newSequence" /> and then by <paramref name="existingElements" />.
        ///  If this is not possible (for example because the block's main input is fed by one, this
        ///  returns null.
        /// </returns>
        protected Sequence SplitStructuredTextBlock(Sequence newSequence, IEnumerable<ILadderElement> existingElements, int index)
        {
            // Get the block.
            var block = newSequence.Elements.QuickFirst() as StructuredTextBlock;
            // The caller must put the structured text block first in newSequence.
            System.Diagnostics.Debug.Assert(block != null);

            // Create a new sequence - this is what will be the target of the main input.
            Sequence mainInputSequence = new Sequence(existingElements.Take(index).ToArray());

            // If this sequence is not valid (because it's incomplete), we cannot
            // connect the block to it.
            if (!mainInputSequence.IsValid())
            {
                // Unlike SplitBlock, an empty prefix is not turned into Sequence.Void here.
                // Whether it is valid depends on IsValid.
                return null;
            }

            // Now create the new main input.
            Input input = new Input(block.Input.Pin, mainInputSequence);

            // Only the input is replaced. Code and output are reused from the original block.
            StructuredTextBlock newBlock = new StructuredTextBlock(block.Code, input, block.Output);

            // Note the replacement.
            this.ReplacedObjects[block] = newBlock;

            // The order is the same as in SplitBlock: the new block, the rest of newSequence, then
            // existingElements from index on.
            return new Sequence(
                new ILadderElement[] { newBlock }
                .Concat(newSequence.Elements.Skip(1))
                .Concat(existingElements.Skip(index))
                .ToArray()
            );
        }

        /// <summary>
        ///  Checks whether the element is an element that is only a source (i.e.
        ///  <see cref="InVariable" />s and <see cref="Block" />s with no inputs).
        /// </summary>
        /// <param name="element">The element to check.</param>
        /// <returns>True if the element is a source element.</returns>
        protected static bool IsSourceOnlyElement(ILadderElement element)
        {
            // A block counts as source-only only when it has no inputs at all. Every InVariable
            // counts as source-only.
            return (element is InVariable || element is Block block && block.Inputs.Length == 0);
        }

        /// <summary>
        ///  Used to save context information on a stack, so that we can traverse
        ///  recursively.
        /// </summary>
        private sealed class Context
        {
            /// <summary>
            /// The lists are created lazily. A kind that was never stored reads back as an empty
            /// sequence, not as null.
            /// </summary>
            private List<Network> _networks;
            private List<Sequence> _sequences;
            private List<ILadderElement> _elements;
            private List<Input> _inputs;
            private List<Output> _outputs;
            /// <summary>
            /// At most one operand is held per context. Each object's children share that object's
            /// context.
            /// </summary>
            private Operand _operand;

            public IEnumerable<Network> GetNetworks()
            {
                return Get(_networks);
            }

            public IEnumerable<Sequence> GetSequences()
            {
                return Get(_sequences);
            }

            public IEnumerable<ILadderElement> GetElements()
            {
                return Get(_elements);
            }

            public IEnumerable<Input> GetInputs()
            {
                return Get(_inputs);
            }

            public IEnumerable<Output> GetOutputs()
            {
                return Get(_outputs);
            }

            public Operand GetOperand()
            {
                // An element that requires an operand fails loudly when none was collected,
                // instead of passing on null.
                return _operand ?? throw new InvalidOperationException("No operand has been visited.");
            }

            public void Put(Network network)
            {
                Put(ref _networks, network);
            }

            public void Put(Sequence sequence)
            {
                Put(ref _sequences, sequence);
            }

            public void Put(ILadderElement element)
            {
                Put(ref _elements, element);
            }

            public void Put(Input input)
            {
                Put(ref _inputs, input);
            }

            public void Put(Output output)
            {
                Put(ref _outputs, output);
            }

            public void Put(Operand operand)
            {
                // A second operand in the same context means two operand children were stored for
                // one parent. That is rejected instead of one being silently kept.
                if (_operand != null)
                {
                    throw new InvalidOperationException("Cannot capture multiple operands.");
                }
                _operand = operand;
            }

            private static IEnumerable<T> Get<T>(List<T> list)
            {
                // Callers may enumerate the result even for kinds that were never stored.
                return list ?? Enumerable.Empty<T>();
            }

            private static void Put<T>(ref List<T> list, T element)
            {
                // The list is allocated only on first use, because most contexts collect just one
                // or two kinds of object.
                if (list == null)
                {
                    list = new List<T>();
                }
                list.Add(element);
            }
        }
    }
}

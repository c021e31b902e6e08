/*
 * Evaluates debugger expressions by compiling each one into a small generated assembly and
 * interpreting that method's IL against a stack frame. ILEvaluator is a session component that
 * first checks it can work at a frame, then hands out expression references without compiling
 * anything. ILExpressionValueReference compiles only when a value, role or return type is
 * requested, retrying after loading assemblies if that is allowed. It then reads the generated
 * method's IL body from the assembly bytes and runs it through the IL code executor.
 * ExpressionValueReferenceInMethod supplies the frame-based compilation info and the execution
 * data for that executor.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Autofac;
using JetBrains.Annotations;
using JetBrains.Diagnostics;
using JetBrains.Metadata.Access;
using JetBrains.Metadata.Access.ILReader;
using JetBrains.Metadata.IL;
using JetBrains.Metadata.Reader.API;
using JetBrains.Util;
using JetBrains.Util.DataStructures;
using Microsoft.CodeAnalysis;
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend;
using Mono.Debugging.Backend.Values;
using Mono.Debugging.Backend.Values.Render;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Client.AppDomainsInfo;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.DebuggerOptions;
using Mono.Debugging.Client.Values;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.Evaluation.NewGen.Compilation;
using Mono.Debugging.Evaluation.NewGen.Compilation.RoslynCompilation;
using Mono.Debugging.Metadata;
using Mono.Debugging.MetadataLite.API;
using Mono.Debugging.MetadataLite.Services;
using Mono.Debugging.Tools;
using Mono.Debugging.Utils;

namespace Mono.Debugging.Evaluation.NewGen.VirtualExecution
{
    /// <summary>
    /// Marked as a debugger session component, so the session's container supplies every
    /// constructor dependency.
    /// </summary>
    [DebuggerSessionComponent(typeof(DebuggerType))]
    public class ILEvaluator<TValue> : IExpressionEvaluator<TValue> where TValue : class
    {
        private static readonly ILogger ourLog = Logging.Logger.GetLogger(typeof(ILEvaluator<TValue>));
        public ILEvaluator(
            ICompilationInfoProvider infoProvider,
            IDebuggerExpressionCompiler expressionCompiler,
            IMetadataHolder metadataHolder, IILCodeExecutor<TValue> ilCodeExecutor,
            IValueMetadataProvider<TValue> metadataProvider, IValueRenderers<TValue> valueRenderers,
            IDebuggerAssemblyLoadHelper assemblyLoadHelper,
            IValueRoleFactory<TValue> roleFactory)
        {
            myInfoProvider = infoProvider;
            myExpressionCompiler = expressionCompiler;
            myMetadataHolder = metadataHolder;
            myILCodeExecutor = ilCodeExecutor;
            myMetadataProvider = metadataProvider;
            myValueRenderers = valueRenderers;
            myAssemblyLoadHelper = assemblyLoadHelper;
            myRoleFactory = roleFactory;
        }

        private readonly ICompilationInfoProvider myInfoProvider;
        private readonly IDebuggerExpressionCompiler myExpressionCompiler;
        private readonly IMetadataHolder myMetadataHolder;
        private readonly IILCodeExecutor<TValue> myILCodeExecutor;
        private readonly IValueMetadataProvider<TValue> myMetadataProvider;
        private readonly IValueRenderers<TValue> myValueRenderers;
        private readonly IDebuggerAssemblyLoadHelper myAssemblyLoadHelper;
        private readonly IValueRoleFactory<TValue> myRoleFactory;

        public int Priority => 5;

        /// <summary>
        /// All three checks must pass; each failure is traced and returns false. The metadata
        /// loader is checked first because GetMethodMetadata later dereferences it without a null
        /// check. The frame info fetched here is not kept; DoCompile asks the provider again.
        /// </summary>
        public bool IsApplicable(IStackFrame frame, IEvaluationOptions evaluationOptions)
        {
            if (myMetadataHolder.MetadataLoader == null)
            {
                ILoggerEx.Trace(ourLog, "MetadataLoader is null");
                return false;
            }

            if (myInfoProvider.GetFrameInfo(frame, evaluationOptions) == null)
            {
                ILoggerEx.Trace(ourLog, "FrameState is null");
                return false;
            }

            if (!myExpressionCompiler.CanCompile(frame))
            {
                ILoggerEx.Trace(ourLog, "Compiler cannot compile at this context");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Each sub-expression of the display string is evaluated in the context of thisObj and
        /// turned into a presentation at once. A malformed display string does not fail the whole
        /// display: the FormatException is traced and the raw string is shown as plain default
        /// text.
        /// </summary>
        public IReadOnlyList<IValuePresentation> EvaluateDebuggerDisplay(IStackFrame frame, TValue thisObj, IMetadataTypeLite thisTypeLite, string exp, IEvaluationOptions options, CancellationToken token)
        {
            try
            {
                // GetValuePresentation forces the value fetch, so compilation and IL execution
                // happen inside this callback for every sub-expression.
                return DebuggerDisplayUtil.EvaluateDisplayString(exp, thisTypeLite, subExpression => EvaluateInTypeContext(frame, thisObj, subExpression, options).ToValue(myRoleFactory, myValueRenderers, myMetadataProvider).GetValuePresentation(options, token));
            }
            catch (FormatException e)
            {
                ourLog.Trace($"Malformed display string '{exp}': {e.Message}");
                return new[] { SimplePresentation.Create(PresentationBuilder.New().Default(exp))}; 
            }
        }

        /// <summary>
        /// Builds a reference bound to thisObj and its type; nothing is compiled until its value is
        /// fetched.
        /// </summary>
        private IValueReference<TValue> EvaluateInTypeContext(IStackFrame frame, TValue thisObj, string exp, IEvaluationOptions options)
        {
            return new ExpressionValueReferenceInType<TValue>(frame, thisObj, exp, options, myMetadataProvider, myInfoProvider,
                    myMetadataHolder, myExpressionCompiler, myILCodeExecutor, myRoleFactory, ourLog, myAssemblyLoadHelper);
        }

        /// <summary>
        /// Returns a lazy reference; compile errors only surface later, as
        /// ExpressionCompilationException, when GetValue or ReturnType is called.
        /// </summary>
        public IValueReference<TValue> Evaluate(IStackFrame frame, string exp, IEvaluationOptions options)
        {
            return new ExpressionValueReferenceInMethod<TValue>(frame, exp, options, myInfoProvider,
                 myMetadataHolder, myExpressionCompiler, myILCodeExecutor, ourLog, myRoleFactory, myAssemblyLoadHelper);
        }
    }

    public abstract class ILExpressionValueReference<TValue> : IValueReference<TValue>, IExpressionValueReference, IFormatSpecifiersOwner where TValue : class
    {
        protected readonly IEvaluationOptions myCreationOptions;
        protected readonly IMetadataHolder myMetadataHolder;
        private readonly ILogger myLogger;
        private readonly IILCodeExecutor<TValue> myIlCodeExecutor;
        private readonly IValueRoleFactory<TValue> myRoleFactory;
        private readonly IDebuggerAssemblyLoadHelper myLoadHelper;

        protected IDebuggerExpressionCompiler ExpressionCompiler { get; }

        private readonly FetchedCachedValue<TValue> myCachedValue;
        private readonly FetchedCachedValue<IValueRole> myCachedRole;
        private IMetadataType myReturnType;

        public ILExpressionValueReference(IStackFrame frame, string expression, IEvaluationOptions creationOptions,
            ICompilationInfoProvider compilationInfoProvider, IMetadataHolder metadataHolder,
            IDebuggerExpressionCompiler expressionCompiler, IILCodeExecutor<TValue> ilCodeExecutor,
            IValueRoleFactory<TValue> roleFactory, IDebuggerAssemblyLoadHelper loadHelper, ILogger logger)
        {
            // Assembly loading follows the creation options' AllowTargetInvoke until a GetValue
            // call replaces it with the fetch options' setting.
            AllowAssemblyLoad = creationOptions.AllowTargetInvoke;
            OriginatingFrame = frame;
            Expression = expression;
            CompilationInfoProvider = compilationInfoProvider;
            myCreationOptions = creationOptions;
            myMetadataHolder = metadataHolder;
            ExpressionCompiler = expressionCompiler;
            myLogger = logger;
            myIlCodeExecutor = ilCodeExecutor;
            myRoleFactory = roleFactory;
            myLoadHelper = loadHelper;
            // The value is produced by CompileAndEvaluate and the primary role by the role
            // factory, each through its own FetchedCachedValue wrapper.
            myCachedValue = new FetchedCachedValue<TValue>(CompileAndEvaluate);
            myCachedRole = new FetchedCachedValue<IValueRole>(options => myRoleFactory.GetPrimaryRole(this,options));
        }

        protected bool AllowAssemblyLoad { get; set; }



        protected abstract ExecutionDataBase CreateExecutionData(IMetadataMethod metadataMethod, IMethodBody methodBody, byte[] assembly, InfoForCompilationBase info);

        protected abstract (ICompilationResult Result, InfoForCompilationBase CompilationInfo) DoCompile(IEvaluationOptions options);

        /// <summary>
        /// Compilation must come first: GetCompilationResult is what sets FormatSpecifiers, which
        /// is null before any successful compile and is read just below. The nse override only
        /// changes the execution options; compilation has already used the original ones.
        /// </summary>
        private TValue CompileAndEvaluate(IValueFetchOptions options)
        {
            var (result, compilationInfo) = GetCompilationResult(options);
            if (options.AllowNseSpecifier)
            {
                var specifiers = FormatSpecifiers;
                if (specifiers?.Contains("nse") ?? false)
                {
                    // transform model into non side effects model
                    options = options.WithOverridden(x =>
                        {
                            // With the nse specifier, target invocation and breakpoint stops are
                            // switched off for this run.
                            x.AllowTargetInvoke = false;
                            x.StopOnBreakpoints = false;
                        });
                }

            }

            return ExecuteMethod(OriginatingFrame, options, compilationInfo, 
                Expression, result.Assembly, result.TypeName, result.MethodName);
        }

        public IMetadataTypeLite DeclaredType => null;

        [CanBeNull]
        public IMetadataType ReturnType
        {
            get
            {
                // Returns the stored type once ExecuteMethod has run. Otherwise it compiles with
                // the creation options and reads the method metadata without storing the type, so
                // each call before execution compiles again. A failed compile throws
                // ExpressionCompilationException rather than returning null.
                if (myReturnType != null) return myReturnType;

                var (compilationResult, _) = GetCompilationResult(myCreationOptions);
                if (compilationResult == null) return null;
                
                var (meta, _) =
                    GetMethodMetadata(compilationResult.Assembly, compilationResult.TypeName,
                        compilationResult.MethodName);
                return meta.ReturnValue.Type;
            }
        }

        /// <summary>
        /// Replaced on every successful compile with the specifiers the compiler reports.
        /// </summary>
        [CanBeNull] public ISet<string> FormatSpecifiers { get; private set; }

        public string DefaultName => Expression;

        public TValue GetValue(IValueFetchOptions options)
        {
            // Set before the fetch so any recompilation and assembly-load retries follow this
            // fetch's AllowTargetInvoke.
            AllowAssemblyLoad = options.AllowTargetInvoke;
            return myCachedValue.Get(options);
        }

        public bool IsWriteable => false;

        public void SetValue(TValue value, IValueFetchOptions options)
        {
            // Expression results are never assignable; every call throws.
            throw ValueErrors.ReadOnlyReference("The value is read-only");
        }

        public ValueOriginKind OriginKind => ValueOriginKind.Expression;
        public ValueFlags DefaultFlags => ValueFlags.None;
        public IStackFrame OriginatingFrame { get; }

        [NotNull]
        protected ICompilationInfoProvider CompilationInfoProvider { get; }

        public IValueRole GetPrimaryRole(IValueFetchOptions options) => myCachedRole.Get(options);
        public string Expression { get; }

        /// <summary>
        /// Loads the generated bytes into the metadata loader, with a stream location that opens a
        /// new MemoryStream over the same array each time. The type is found by qualified name and
        /// the first method with a matching name is taken. A missing type or method fails an
        /// assertion. The caller owns the returned image reader and must dispose it.
        /// </summary>
        private (IMetadataMethod Method, IImageBodyReader ImageReader) GetMethodMetadata(byte[] assembly,
            string typeName, string methodName)
        {
            var assemblyAccess = ILReaderMetadataAccess.FromBytes(assembly);
            var metadataAssembly = myMetadataHolder.MetadataLoader.LoadAssemblyModule(new StreamAssemblyLocation(() => new MemoryStream(assembly), null),
                assemblyAccess, MetadataToken.Nil, info => true);
            var imageReader = metadataAssembly.CreateImageBodyReader();
            var t = metadataAssembly.GetTypeFromQualifiedName(typeName) as IMetadataClassType;
            if (t == null || !t.IsResolved)
            {
                Assertion.Fail($"Type {typeName} is not found in generated assembly");
            }

            var method = t.Type.GetMethods().FirstOrDefault(method => method.Name == methodName);
            if (method == null)
            {
                Assertion.Fail($"Method {methodName} is not found in generated type {typeName}");
            }

            return (method, imageReader);
        }

        protected TValue ExecuteMethod(IStackFrame frame, IValueFetchOptions options, InfoForCompilationBase info, string exp, byte[] assembly, string typeName, string methodName)
        {
            using (PerfStatCookie.MeasureScope("ExecuteMethod"))
            {
                var (method, imageReader) = GetMethodMetadata(assembly, typeName, methodName);
                // Recorded before execution, so ReturnType can answer afterwards without compiling
                // again, even if execution throws.
                myReturnType = method.ReturnValue.Type;
                using (imageReader)
                {
                    var m = method;
                    var methodBody = imageReader.GetMethodBody(m);
                    if (methodBody == null)
                    {
                        // Without a body there is no IL to interpret, so this is treated as a
                        // broken invariant, not a user error.
                        Assertion.Fail("There is no IL method body inside generated assembly");
                    }

                    // The IL listing is built only when trace logging is on, because rendering
                    // every instruction costs time.
                    if (ILoggerEx.IsTraceEnabled(myLogger))
                    {
                        var sb = new StringBuilder();
                        sb.AppendLine("Evaluating expression: " + exp);
                        sb.AppendLine($"Generated method: {m}");
                        sb.AppendLine("IL code:");
                        foreach (var instruction in methodBody.Instructions)
                        {
                            sb.AppendLine("\t" + IlRenderer.GetInstructionString(instruction));
                        }

                        ILoggerEx.Trace(myLogger, sb.ToString());
                    }

                    try
                    {
                        var executionData = CreateExecutionData(m, methodBody, assembly, info);
                        // Session-wide evaluation options are combined with this fetch's options
                        // before they reach the executor.
                        var opt = frame.DebuggerSession.Options.EvaluationOptions.Apply(options);
                        // The lifetime is cancelled when the session continues, so interpretation
                        // cannot outlive the paused state it reads, and it is disposed when
                        // execution returns or throws.
                        using (var lifetimeDefinition = frame.DebuggerSession.OperationsController.CreateLifetime(
                            "ExecuteMethod", CancellationPolicy.OnSessionContinue))
                        {
                            return myIlCodeExecutor.ExecuteMethod(frame, executionData, opt, lifetimeDefinition.Lifetime);
                        }
                    }
                    catch (ExpectedInterpreterException ex)
                    {
                        ILoggerEx.Trace(myLogger, ex);
                        throw new SyntheticEvaluatorExceptionThrownException(ex.ExceptionTypeName, ex.ExceptionMessage);
                    }
                    catch (InternalInterpreterException ex)
                    {
                        // an unexpected error in interpreter - not user's fault
                        ILoggerEx.Warn(myLogger, ex);
                        throw new EvaluatorException("Debugger internal error: " + ex.Message);
                    }
                    catch (InterpreterException ex)
                    {
                        // thrown when error in the IL code (malformed IL or bug in interpreter)
                        ILoggerEx.Trace(myLogger, ex);
                        throw new EvaluatorException(ex.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Options are merged, then the expression is compiled up to three times. Example: the
        /// first compile fails, listing the Linq assembly as missing, and loading is allowed; Linq
        /// is loaded and a second compile runs. If that also fails and LoadRequiredAssemblies
        /// returns true, a third compile runs. Without permission to load assemblies, the first
        /// failure is final.
        /// </summary>
        protected (SuccessResult, InfoForCompilationBase) GetCompilationResult(IValueFetchOptions options)
        {
            using (PerfStatCookie.MeasureScope("GetCompilationResult"))
            {
                myLogger.WhenTrace()?.Log("Compiling expression: " + Expression.LogFriendlyQuoted(120));

                var compilationOptions = myCreationOptions.Apply(options);
                var (result, compilationInfo) = DoCompile(compilationOptions);

                // Retries only run after a failure; a first success goes straight to the switch.
                if (result is FailedResult failedResult)
                {
                    if (AllowAssemblyLoad)
                    {
                        if (failedResult.MissingAssemblies.Any(identity =>
                            identity == DebuggerCSharpExpressionCompilerUtils.LinqLibraryAssemblyIdentity))
                        {
                            myLogger.WhenTrace()?.Log("Compiling expression: " + Expression.LogFriendlyQuoted(120) + ". First attempt failed. Trying to load Linq assembly");
                            myLoadHelper.LoadLinq(OriginatingFrame, compilationOptions);
                            (result, compilationInfo) = DoCompile(compilationOptions);
                        }
                    }

                    if (AllowAssemblyLoad && result is FailedResult)
                    {
                        // The recompile happens only when the helper reports that it loaded
                        // something; otherwise the earlier failure stands.
                        if (myLoadHelper.LoadRequiredAssemblies(OriginatingFrame, compilationOptions))
                        {
                            myLogger.WhenTrace()?.Log("Compiling expression: " + Expression.LogFriendlyQuoted(120) + ". Second attempt failed. Trying to load all required assemblies");
                            (result, compilationInfo) = DoCompile(compilationOptions);
                        }
                    }
                }

                switch (result)
                {
                    case FailedResult failed:
                        // A final failure becomes an exception carrying the failed result, so
                        // callers never receive a FailedResult.
                        throw new ExpressionCompilationException(failed);
                    case SuccessResult success:
                        FormatSpecifiers = success.FormatSpecifiers.ToSet();
                        return (success, compilationInfo);
                    default:
                        // Any result type other than the two handled ones is rejected.
                        throw new ArgumentOutOfRangeException(nameof(result));
                }
            }

        }

        /// <summary>
        /// The originating frame is the parent in the debugger hierarchy.
        /// </summary>
        public IDebuggerHierarchyObject Parent => OriginatingFrame;
    }

    /// <summary>
    /// Compiles the expression against the method of the originating frame, using the frame info
    /// from the compilation info provider.
    /// </summary>
    internal class ExpressionValueReferenceInMethod<TValue> : ILExpressionValueReference<TValue>
        where TValue : class
    {
        public ExpressionValueReferenceInMethod(IStackFrame frame, string exp,
            IEvaluationOptions creationOptions,
            ICompilationInfoProvider compilationInfoProvider, IMetadataHolder metadataHolder,
            IDebuggerExpressionCompiler expressionCompiler, IILCodeExecutor<TValue> ilCodeExecutor, ILogger logger,
            IValueRoleFactory<TValue> roleFactory, IDebuggerAssemblyLoadHelper loadHelper) : base(frame, exp,
            creationOptions, compilationInfoProvider, metadataHolder, expressionCompiler, ilCodeExecutor, roleFactory,
            loadHelper, logger)
        {
        }

        protected override ExecutionDataBase CreateExecutionData(IMetadataMethod metadataMethod, IMethodBody methodBody, byte[] assembly, InfoForCompilationBase info)
        {
            // The cast expects method compilation info, as produced by this class's DoCompile; any
            // other InfoForCompilationBase subtype throws InvalidCastException.
            return new MethodExecutionData(myMetadataHolder.MetadataLoader, metadataMethod, methodBody, assembly, info.Module, ((MethodInfoForCompilation)info).MethodToken);
        }

        protected override (ICompilationResult Result, InfoForCompilationBase CompilationInfo) DoCompile(IEvaluationOptions options)
        {
            // Frame info is fetched afresh on each compile attempt, so retries after loading
            // assemblies see current state. A missing info is reported as the same
            // ExpressionCompilationException type used for compile failures.
            var compilationInfo = CompilationInfoProvider.GetFrameInfo(OriginatingFrame, options) ??
                       throw new ExpressionCompilationException(new FailedResult("No info for expression compilation"));

            var result = ExpressionCompiler.CompileExpression(OriginatingFrame, compilationInfo, Expression, options);
            return (result, compilationInfo);
        }
    }
}

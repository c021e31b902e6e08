/*
 * Finds runtime types and methods by source path, module, name or module version id. It also
 * matches a runtime type against a C#-style type name written by a user, and builds display names
 * for types and methods. Path-based lookups can first call UpdateTypesForPath, which makes the
 * debuggee report the types of a source file and registers them with the app-domain manager. The
 * per-module GetTypes queries then run on that state. Many branches depend on the VM protocol
 * version: 2.9 for name and file queries, 2.12 for generic definitions and 2.15 for method generic
 * arguments. Name matching is recursive: CheckTypeName peels off '?' and '*' suffixes and hands
 * arrays and generics to checkers that split the bracketed text and call CheckTypeName again for
 * each element.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Debugger.Common.ManagedSymbols;
using Debugger.Common.PathResolution;
using JetBrains.Annotations;
using JetBrains.Util;
using Mono.Debugger.Soft;
using Mono.Debugging.Client.AppDomainsInfo;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.DebuggerOptions;
using Mono.Debugging.Evaluation;

namespace Mono.Debugging.Soft.Utils
{
	public static class TypeMirrorUtil
	{
		private static readonly JetBrains.Util.ILogger ourLog = JetBrains.Util.Logging.Logger.GetLogger (typeof (TypeMirrorUtil));

		/// <summary>
		/// Replaces '+' with '.' only in the part before the first '[' or ','. Generic argument
		/// lists and assembly qualifiers stay as they are. For example
		/// "NS.Outer+Inner`1[[System.Int32, mscorlib]]" becomes "NS.Outer.Inner`1[[System.Int32,
		/// mscorlib]]". A type that is not nested is returned as FullName unchanged.
		/// </summary>
		public static string NestedTypeNameToAlias (this TypeMirror type)
		{
			var full_name = type.FullName;
			if (!type.IsNested)
				return full_name;
			var generic = full_name.IndexOfAny (new char[] { '[', ',' });
			if (generic == -1)
				return full_name.Replace ('+', '.');
			var typeName = full_name.Substring (0, generic);
			var args = full_name.Substring (generic);
			return typeName.Replace ('+', '.') + args;
		}

		[NotNull]
		public static IEnumerable<TypeMirror> GetTypes ([NotNull] this SoftDebuggerAppDomainsInfo.SoftDebuggerAppDomainsManager manager, IUserDebugPath userPath, bool shouldUpdateTypes)
		{
			if (shouldUpdateTypes)
				UpdateTypesForPath (manager.Session, userPath.ShortName);
			
			// Passing false stops the module-sequence overload from refreshing the path again
			// right after the refresh above.
			return GetTypes (manager.GetAllModules (), userPath, false);
		}

		[NotNull]
		public static IEnumerable<TypeMirror> GetTypes ([NotNull] this SoftDebuggerAppDomainsInfo.SoftDebuggerAppDomainsManager manager, ISymbolUrl managedSymbolUrl, bool shouldUpdateTypes)
		{
			if (shouldUpdateTypes)
				UpdateTypesForPath (manager.Session, managedSymbolUrl.ShortName);
			
			return GetTypes (manager.GetAllModules (), managedSymbolUrl, false);
		}

        [NotNull]
        public static IEnumerable<TypeMirror> GetTypes([NotNull] this SoftDebuggerAppDomainsInfo.SoftDebuggerModuleInfo moduleInfo,
            [NotNull] IUserDebugPath path, bool shouldUpdateTypes)
        {
            if (shouldUpdateTypes)
                UpdateTypesForPath(moduleInfo.Session, path.ShortName);

            return moduleInfo.GetTypes(path);
        }

        [NotNull]
        public static IEnumerable<TypeMirror> GetTypes([NotNull] this SoftDebuggerAppDomainsInfo.SoftDebuggerAppDomainsManager manager, [NotNull] string name)
        {
            return manager.GetAllModules().SelectMany(x => x.GetTypes(name));
        }

        [NotNull]
        public static IEnumerable<TypeMirror> GetTypes([NotNull] this SoftDebuggerAppDomainsInfo.SoftDebuggerAppDomainsManager manager, ShortName shortName)
        {
            return manager.GetAllModules().SelectMany(x => x.GetTypes(shortName));
        }

		/// <summary>
		/// The session comes from the first module, so an empty sequence returns an empty array
		/// without any refresh. The sequence is enumerated twice, by FirstOrDefault and by
		/// SelectMany, so it must be re-enumerable.
		/// </summary>
		[NotNull]
		public static IEnumerable<TypeMirror> GetTypes ([NotNull] this IEnumerable<SoftDebuggerAppDomainsInfo.SoftDebuggerModuleInfo> modules, IUserDebugPath userPath, bool shouldUpdateTypes)
		{
			var first = modules.FirstOrDefault ();
			if (first == null)
				return EmptyArray<TypeMirror>.Instance;
			
			if (shouldUpdateTypes)
				UpdateTypesForPath (first.Session, userPath.ShortName);
			
			return modules.SelectMany (x => x.GetTypes (userPath));
		}

		[NotNull]
		public static IEnumerable<TypeMirror> GetTypes ([NotNull] this IEnumerable<SoftDebuggerAppDomainsInfo.SoftDebuggerModuleInfo> modules, ShortName shortName, bool shouldUpdateTypes)
		{
			var first = modules.FirstOrDefault ();
			if (first == null)
				return EmptyArray<TypeMirror>.Instance;
			
			if (shouldUpdateTypes)
				UpdateTypesForPath (first.Session, shortName);
			
			return modules.SelectMany (x => x.GetTypes (shortName));
		}

		[NotNull]
		public static IEnumerable<TypeMirror> GetTypes ([NotNull] this IEnumerable<SoftDebuggerAppDomainsInfo.SoftDebuggerModuleInfo> modules, ISymbolUrl managedSymbolUrl, bool shouldUpdateTypes)
		{
			var first = modules.FirstOrDefault ();
			if (first == null)
				return EmptyArray<TypeMirror>.Instance;
			
			if (shouldUpdateTypes)
				UpdateTypesForPath (first.Session, managedSymbolUrl.ShortName);
			
			return modules.SelectMany (x => x.GetTypes (managedSymbolUrl));
		}

		[NotNull]
		public static IEnumerable<TypeMirror> GetAllTypes ([NotNull] this SoftDebuggerAppDomainsInfo.SoftDebuggerAppDomainsManager manager)
		{
			return manager.GetAllModules ().SelectMany (x => x.GetAllTypes ());
		}

		/// <summary>
		/// Returns the open types whose source files match the path. On 2.12+ VMs each matching
		/// type is mapped to its generic definition. Older VMs cannot report definitions, so
		/// generic types are resolved by their open name instead. Throws ArgumentException when
		/// moduleInfo is not the soft-debugger module implementation.
		/// </summary>
		[NotNull]
		public static List<TypeMirror> GetOpenTypes ([NotNull] this SoftDebuggerAppDomainsInfo.SoftDebuggerAppDomainsManager manager,
            IModuleInfo<ModuleMirror> moduleInfo, ISymbolUrl path, bool shouldUpdateTypes)
        {
            if (!(moduleInfo is SoftDebuggerAppDomainsInfo.SoftDebuggerModuleInfo softModuleInfo))
                throw new ArgumentException(nameof(moduleInfo));
            
            if (shouldUpdateTypes)
                UpdateTypesForPath(manager.Session, path.ShortName);

            if (softModuleInfo.Module.VirtualMachine.Version.AtLeast(2, 12))
            {
                var typeDefinitions = new List<TypeMirror>();
                var types = softModuleInfo.GetTypes(path);

                foreach (var type in types)
                {
                    // A type is kept only if at least one of its source files is matched by the
                    // path; types from other files in the same module are skipped.
                    if (type.GetSourceFiles(true).Any(path.Match))
                        typeDefinitions.Add(Mono.Debugging.Soft.TypeMirrorUtil.GetGenericTypeDefinitionSafe(type));
                }

                return typeDefinitions;
            }
            else
            {
                List<TypeMirror> list = new List<TypeMirror>();
                var existingTypes = new HashSet<string>();
                foreach (TypeMirror type in softModuleInfo.GetTypes(path))
                {
                    if (!type.GetSourceFiles(true).Any(path.Match))
                        continue;

                    var typeForList = type;

                    if (type.IsGenericType)
                    {
                        var typeName = GetOpenTypeName(type);
                        // HashSet.Add returns false for a name already seen, so List`1[Int32] and
                        // List`1[String] both yield "List`1" but the open type is added once.
                        if (!existingTypes.Add(typeName))
                            continue;

                        // First() throws InvalidOperationException if the name lookup finds no
                        // loaded open type.
                        typeForList = manager.ForceGetTypesForName(typeName, false, true).First();
                    }

                    list.Add(typeForList);
                }

                return list;
            }
        }

		[NotNull]
		public static IEnumerable<MethodMirror> GetMethods ([NotNull] this SoftDebuggerAppDomainsInfo.SoftDebuggerAppDomainsManager manager, [NotNull] IUserDebugPath userPath, bool shouldUpdateTypes)
		{
			if (shouldUpdateTypes)
				UpdateTypesForPath (manager.Session, userPath.ShortName);

			// The filter works per method: only methods whose own SourceFile is non-null and
			// matched are returned, so methods a partial type declares in other files are dropped.
			return GetTypes (manager, userPath, shouldUpdateTypes)
				.SelectMany (type => type.GetMethods ())
				.Where (x => x.SourceFile != null && userPath.Match (x.SourceFile));
		}

		[NotNull]
		public static IEnumerable<MethodMirror> GetMethods ([NotNull] this SoftDebuggerAppDomainsInfo.SoftDebuggerAppDomainsManager manager, [NotNull] ISymbolUrl managedSymbolUrl, bool shouldUpdateTypes)
		{
			if (shouldUpdateTypes)
				UpdateTypesForPath (manager.Session, managedSymbolUrl.ShortName);
			// Unlike the IUserDebugPath overload, this one filters at the type level. Every method
			// of a matching type is returned, including methods from its other files. ToList
			// evaluates the type filter once.
			return GetTypes(manager, managedSymbolUrl, shouldUpdateTypes)
				.Where (x => x.GetSourceFiles (true).Any (managedSymbolUrl.Match))
				.ToList()
				.SelectMany (tm => tm.GetMethods ());
        }

        /// <summary>
        /// Gathers the filtered methods of the module's open types for each document URL and logs
        /// how many each URL added, using the list size before and after. There is no
        /// deduplication, so a type whose files match two documents contributes its methods twice.
        /// </summary>
        [NotNull]
        public static IReadOnlyList<MethodMirror> GetOpenTypeMethods([NotNull] this SoftDebuggerAppDomainsInfo.SoftDebuggerAppDomainsManager manager, IReadOnlyList<IManagedSymbolDocument> symbolDocuments, IModuleInfo<ModuleMirror> moduleInfo,
            bool shouldUpdateTypes, Func<MethodMirror, bool> methodsFilter, [NotNull] JetBrains.Util.ILogger logger)
        {
            var result = new List<MethodMirror>();
            
            var urls = symbolDocuments.Select(doc => doc.Url);
            foreach (var url in urls)
            {
                logger.Trace($"Processing path: {url}");
                var methods = manager.GetOpenTypes(moduleInfo, url, shouldUpdateTypes)
                    .SelectMany(tm => tm.GetMethods().Where(methodsFilter));
                var oldCount = result.Count;
                result.AddRange(methods);
                var newCount = result.Count;

                logger.Info($"Found {newCount - oldCount} method mirrors in file {url}");
            }

            return result;
        }

        /// <summary>
        /// The mvid filter applies only on VMs below 2.9; newer VMs are queried by name alone. When
        /// needProcessTypes is set, the found types are registered with the manager before they are
        /// returned.
        /// </summary>
        [NotNull]
        public static IEnumerable<TypeMirror> ForceGetTypesForNameAndMvid([NotNull] this SoftDebuggerAppDomainsInfo.SoftDebuggerAppDomainsManager manager, 
			[NotNull] string name, Guid mvid, bool ignoreCase, bool needProcessTypes)
		{
			IList<TypeMirror> types = ForceGetTypesForNameAndMvidWithoutProcess (manager.Session, name, mvid, ignoreCase);

			if (needProcessTypes) {
				SoftDebuggerAppDomainsInfoUtil.ProcessTypes (manager, types);
			}

			return types;
		}

		[NotNull]
		public static IEnumerable<TypeMirror> ForceGetTypesForName ([NotNull] this SoftDebuggerAppDomainsInfo.SoftDebuggerAppDomainsManager manager, 
			[NotNull] string name, bool ignoreCase, bool needProcessTypes)
		{
			// Guid.Empty disables the module-version filter in the old-VM path.
			return manager.ForceGetTypesForNameAndMvid (name, Guid.Empty, ignoreCase, needProcessTypes);
		}

		/// <summary>
		/// Returns every type found under typeName, plus closed instantiations of those types that
		/// are generic definitions. Instantiations are found by rescanning each definition's source
		/// files.
		/// </summary>
		public static List<TypeMirror> GetOpenAndClosedTypes (this SoftDebuggerAppDomainsInfo.SoftDebuggerAppDomainsManager manager, string typeName)
		{
			IEnumerable<TypeMirror> types = manager.ForceGetTypesForName (typeName, false, true);

			List<TypeMirror> res = new List<TypeMirror> ();
			List<TypeMirror> hits = new List<TypeMirror> ();
			foreach (var t in types) {
				res.Add (t);
				// Exact comparison with the short Name, so only a typeName without a namespace can
				// produce hits for the expansion below.
				if (typeName == t.Name) {
					hits.Add (t);
				}
			}

			foreach (var hit in hits) {
				if (hit == null || !hit.IsGenericTypeDefinition) {
					continue;
				}
                
				foreach (string path in hit.GetSourceFiles ()) {
					// A definition with several source files, or an instantiation already returned
					// by the name lookup, can add the same closed type to res more than once.
					foreach (var t in VirtualMachineUtil.ForceGetTypesForSourceFile (manager.Session.VirtualMachine, ShortName.Create (path))) {
						if (Mono.Debugging.Soft.TypeMirrorUtil.GetGenericTypeDefinitionSafe (t) == hit) {
							res.Add (t);
						}
					}
				}
			}
			return res;
		}

		/// <summary>
		/// 2.9+ VMs answer a name query directly. Older ones are handled by walking the assemblies
		/// of every app domain, optionally limited to the module with the given mvid. Each assembly
		/// is asked for the type, and SelectNotNull drops assemblies that lack it.
		/// </summary>
		[NotNull]
		private static IList<TypeMirror> ForceGetTypesForNameAndMvidWithoutProcess ([NotNull] SoftDebuggerSession session, [NotNull] string name, Guid mvid, bool ignoreCase)
		{
			IList<TypeMirror> types;
			if (session.VirtualMachine.Version.AtLeast (2, 9)) {
				types = session.VirtualMachine.GetTypes (name, ignoreCase);
			} else {
				IEnumerable<AssemblyMirror> assemblies = session.AppDomainsManager.GetAllAppDomains ()
					.SelectMany (domain => domain.AppDomain.GetAssemblies (false));
				if (mvid != Guid.Empty)
					assemblies = assemblies.Where (asm => asm.ManifestModule.ModuleVersionId == mvid);
				types = assemblies.SelectNotNull (x => x.GetType (name, false, ignoreCase)).ToList ();
			}
			return types;
		}

		[NotNull]
		private static IList<TypeMirror> ForceGetTypesForFile ([NotNull] SoftDebuggerSession session, [NotNull] ShortName shortName, bool needProcessTypes)
		{
			IList<TypeMirror> types = VirtualMachineUtil.ForceGetTypesForSourceFile (session.VirtualMachine, shortName);
			if (needProcessTypes)
				SoftDebuggerAppDomainsInfoUtil.ProcessTypes (session.AppDomainsManager, types);
			return types;
		}

		public static void UpdateTypesForPath ([NotNull] SoftDebuggerSession session, IManagedSymbolUrl managedSymbolUrl)
		{
			UpdateTypesForPath (session, managedSymbolUrl.ShortName);
		}

		public static void UpdateTypesForPath ([NotNull] SoftDebuggerSession session, IUserDebugPath userPath)
		{
			UpdateTypesForPath (session, userPath.ShortName);
		}

		/// <summary>
		/// Does nothing below protocol 2.9. Otherwise it runs the file query only for its side
		/// effect, registering the file's types with the app-domain manager, and discards the
		/// returned list.
		/// </summary>
		public static void UpdateTypesForPath ([NotNull] SoftDebuggerSession session, ShortName shortName)
		{
			if (!session.VirtualMachine.Version.AtLeast (2, 9))
				return;

			ForceGetTypesForFile (session, shortName, true);
		}

		/// <summary>
		/// A null paramTypes matches any overload. Otherwise the parameter counts must be equal and
		/// each declared parameter type must match the name at the same index.
		/// </summary>
		public static bool CheckMethodParams ([NotNull] this MethodMirror method, [NotNull] string [] paramTypes)
		{
			if (paramTypes == null)
				return true;

			var parameters = method.GetParameters ();
			if (parameters.Length != paramTypes.Length)
				return false;

			return !paramTypes.Where ((t, i) => !CheckTypeName (parameters [i].ParameterType, t)).Any ();
		}

        /// <summary>
        /// An empty name matches any type. A trailing '?' is rewritten and the loop repeats, so
        /// "int?" becomes "System.Nullable&lt;int&gt;" and then goes to the generic check. Pointers
        /// consume one '*' per pass, so "int**" takes two passes to reach int.
        /// </summary>
        public static bool CheckTypeName ([NotNull] this TypeMirror type, [NotNull] string name)
		{
			while (true) {
				if (string.IsNullOrEmpty (name))
					return true;

				if (name [name.Length - 1] == '?') {
					name = "System.Nullable<" + name.Substring (0, name.Length - 1) + ">";
				} else if (type.IsArray) {
					return CheckArrayTypeName (type, name);
				} else if (type.IsPointer) {
					// A bare "*" or a name without a trailing '*' cannot describe a pointer type.
					if (name.Length < 2 || name [name.Length - 1] != '*')
						return false;

					type = type.GetElementType ();
					name = name.Substring (0, name.Length - 1).TrimEnd ();
				} else
					break;
			}

			if (type.IsGenericType)
				return CheckGenericTypeName (type, name);

			// Accepts a match against either the C# name or the full name, both under the suffix
			// and "global::" rules of the string overload.
			return CheckTypeName (type.CSharpName, name) || CheckTypeName (type.FullName, name);
		}

        /// <summary>
        /// Splits off the last "[...]" group. The number of comma-separated parts must equal the
        /// rank, and the rest of the name is matched against the element type. "int[,]" has inner
        /// "," and two parts, so rank 2. "int[][]" checks rank 1 and then recurses with "int[]".
        /// </summary>
        public static bool CheckArrayTypeName (this TypeMirror type, string name)
		{
			if (!type.IsArray)
				return false;

			int leftParenIndex = name.LastIndexOf ('[');
			int lastIndex = name.Length - 1;

			if (leftParenIndex == -1 || name [lastIndex] != ']')
				return false;

			// Split on an empty inner text gives one element, so "[]" means rank 1.
			if (name.Substring (leftParenIndex + 1, lastIndex - leftParenIndex - 1).Split (',').Length != type.GetArrayRank ())
				return false;

			return CheckTypeName (type.GetElementType (), name.Substring (0, leftParenIndex).TrimEnd ());
		}

        /// <summary>
        /// The name must have the form "X&lt;...&gt;". FullName loses its backtick arity suffix, so
        /// "System.Collections.Generic.Dictionary`2[...]" is compared as
        /// "System.Collections.Generic.Dictionary" with X. The argument list must have exactly as
        /// many entries as the type's generic arguments, and each entry is checked recursively.
        /// </summary>
        public static bool CheckGenericTypeName (this TypeMirror type, string name)
		{
			if (!type.IsGenericType)
				return false;

			// The first '<' is used, so nested generic arguments stay inside the parameter text
			// that is parsed below.
			int leftAngleBracketIndex = name.IndexOf ('<');
			int lastIndex = name.Length - 1;

			if (leftAngleBracketIndex == -1 || name [lastIndex] != '>')
				return false;

			string typeName = name.Substring (0, leftAngleBracketIndex);
			
			var fullName = type.FullName;
			int end = fullName.IndexOf ('`');
			if (end != -1) {
				fullName = fullName.Substring (0, end);
			}
			if (!CheckTypeName (fullName, typeName))
				return false;

			if (!TryParseParameters (name, leftAngleBracketIndex + 1, lastIndex, out var paramTypes))
				return false;

			var argTypes = type.GetGenericArguments ();
			if (paramTypes.Length != argTypes.Length)
				return false;

			return !paramTypes.Where ((t, i) => !CheckTypeName (argTypes [i], t)).Any ();
		}

		/// <summary>
		/// Called just after a '['. Consumes commas, whitespace and digits until ']' and returns
		/// true. Any other character, or reaching endIndex, returns false.
		/// </summary>
		private static bool SkipArrayRank (string text, ref int index, int endIndex)
		{
			char c;

			while (index < endIndex) {
				c = text [index++];

				if (c == ']')
					return true;

				if (c != ',' && !char.IsWhiteSpace (c) && !char.IsDigit (c))
					break;
			}

			return false;
		}

		/// <summary>
		/// Called just after a '&lt;'. Consumes up to the matching '&gt;', recursing into nested
		/// '&lt;' and '[' groups. Only letters, digits, '.', '+', ',' and whitespace may appear
		/// otherwise.
		/// </summary>
		private static bool SkipGenericArgs (string text, ref int index, int endIndex)
		{
			char c;

			while (index < endIndex) {
				c = text [index++];

				if (c == '>')
					return true;

				if (c == '<') {
					if (!SkipGenericArgs (text, ref index, endIndex))
						break;
					while (index < endIndex && char.IsWhiteSpace (text [index]))
						index++;
					// After a nested group only '>', '[' or ',' may follow, so text like "A<B<C>
					// D>" is rejected.
					if (">[,".IndexOf (text [index]) == -1)
						break;
				} else if (c == '[') {
					if (!SkipArrayRank (text, ref index, endIndex))
						break;
					while (index < endIndex && char.IsWhiteSpace (text [index]))
						index++;
					if (">[,".IndexOf (text [index]) == -1)
						break;
				} else if (c != '.' && c != '+' && c != ',' && !char.IsWhiteSpace (c) && !char.IsLetterOrDigit (c))
					break;
			}

			return false;
		}

		/// <summary>
		/// Splits the text between startIndex and endIndex at top-level commas only, skipping
		/// '&lt;' and '[' groups so their inner commas do not split. For "&lt;int,
		/// List&lt;string&gt;, byte[,]&gt;" this gives "int", "List&lt;string&gt;" and "byte[,]".
		/// Leading whitespace is skipped, trailing whitespace is trimmed, and "&lt;&gt;" gives zero
		/// entries.
		/// </summary>
		private static bool TryParseParameters (string text, int startIndex, int endIndex, out string [] paramTypes)
		{
			var types = new List<string> ();
			int i = startIndex;
			char c;

			paramTypes = null;

			while (i < endIndex) {
				while (char.IsWhiteSpace (text [i]))
					i++;

				int start = i;
				while (i < endIndex) {
					c = text [i];
                    if (c == ',')
						break;

					i++;

					if (c == '<') {
						if (!SkipGenericArgs (text, ref i, endIndex))
							return false;
					} else if (c == '[') {
						if (!SkipArrayRank (text, ref i, endIndex))
							return false;
					}
				}

				types.Add (text.Substring (start, i - start).TrimEnd ());
				if (i < endIndex)
					i++; // skip the ','
			}

			paramTypes = types.ToArray ();
			return true;
		}

        /// <summary>
        /// A "global::" or "::" prefix requires an exact match with the rest of the name. A shorter
        /// name must be a suffix of typeName that starts right after '.' or '+', so "List" matches
        /// "System.Collections.Generic.List" but "ist" does not. Otherwise the two must be equal. A
        /// null typeName fails any non-empty name.
        /// </summary>
        private static bool CheckTypeName (string typeName, string name)
		{
			if (string.IsNullOrEmpty (name))
				return true;
			
			if (name.StartsWith ("global::", StringComparison.Ordinal)) {
				if (typeName != name.Substring ("global::".Length))
					return false;
			} else if (name.StartsWith ("::", StringComparison.Ordinal)) {
				if (typeName != name.Substring ("::".Length))
					return false;
			} else if ((typeName?.Length ?? 0) > name.Length) {
				if (!typeName.EndsWith (name, StringComparison.Ordinal))
					return false;

				int c = typeName [typeName.Length - name.Length - 1];
				if (c != '.' && c != '+')
					return false;
			} else if (typeName != name) {
				return false;
			}

			return true;
		}

		public static bool IsGenericMethod ([NotNull] this MethodMirror method)
		{
			// Returns false on VMs below 2.12 without querying the method.
			return method.VirtualMachine.Version.AtLeast (2, 12) && method.IsGenericMethod;
		}

		/// <summary>
		/// Builds text such as "System.Void NS.C.M&lt;System.Int32&gt; (System.Int32 a, ref
		/// System.String b)". Generic brackets appear only on 2.12+ VMs and are empty below 2.15. A
		/// parameter flagged Out and In is shown as "ref", Out alone as "out", and any other
		/// parameter gets no prefix.
		/// </summary>
		public static string GetPrettyMethodName ([NotNull] this MethodMirror method, [NotNull] SoftDebuggerSession session, [NotNull] IStackFrame stackFrame, [NotNull] IEvaluationOptions options)
		{
			var builder = new StringBuilder ();
			builder.Append (FormatTypeName (method.ReturnType.FullName, options));
			builder.Append (" ");
			builder.Append (FormatTypeName (method.DeclaringType.FullName, options));
			builder.Append (".");
			builder.Append (method.Name);

			if (method.VirtualMachine.Version.AtLeast (2, 12)) {
				if (method.IsGenericMethodDefinition || method.IsGenericMethod) {
					builder.Append ("<");
					if (method.VirtualMachine.Version.AtLeast (2, 15)) {
						var genericArgs = method.GetGenericArguments ();
						for (int i = 0; i < genericArgs.Length; i++) {
							if (i != 0)
								builder.Append (", ");
							builder.Append (FormatTypeName (genericArgs [i].FullName, options));
						}
					}
					builder.Append (">");
				}
			}

			builder.Append (" (");
			var parameters = method.GetParameters ();
			for (int i = 0; i < parameters.Length; i++) {
				if (i != 0)
					builder.Append (", ");
				if (parameters [i].Attributes.HasFlag (Mono.Cecil.ParameterAttributes.Out))
					builder.Append (parameters [i].Attributes.HasFlag (Mono.Cecil.ParameterAttributes.In) ? "ref " : "out ");
				builder.Append (FormatTypeName (parameters [i].ParameterType.FullName, options));
				builder.Append (" ");
				builder.Append (parameters [i].Name);
			}
			builder.Append (")");
			return builder.ToString ();
		}

		public static string [] GetParamTypes ([NotNull] this MethodMirror method)
		{
			// Uses CSharpName, the form CheckTypeName also accepts, so the result can be passed
			// back to CheckMethodParams.
			return method.GetParameters ().Select (param => param.ParameterType.CSharpName).ToArray ();
		}

		/// <summary>
		/// Non-generic types are returned as they are, and 2.12+ VMs report the definition
		/// directly. Older VMs fall back to a name lookup, which gives null if the open type is not
		/// loaded. If the open name equals FullName, the type is already open.
		/// </summary>
		[CanBeNull]
		public static TypeMirror GetOpenType ([NotNull] this TypeMirror type, [NotNull] SoftDebuggerAppDomainsInfo.SoftDebuggerAppDomainsManager manager)
		{
			if (!type.IsGenericType)
				return type;

			if (type.VirtualMachine.Version.AtLeast (2, 12))
				return type.GetGenericTypeDefinition ();

			var openTypeName = GetOpenTypeName (type);
			if (openTypeName == type.FullName)
				return type;

			return manager.ForceGetTypesForName (openTypeName, false, true).FirstOrDefault ();
		}

		[NotNull]
		public static string GetOpenTypeName ([NotNull] TypeMirror type)
		{
			return GetOpenTypeName (type.FullName);
		}

		/// <summary>
		/// Keeps text through the backtick arity digits and up to the '[' that starts the argument
		/// list. "System.Collections.Generic.List`1[[System.Int32, mscorlib]]" becomes
		/// "System.Collections.Generic.List`1". "NS.Outer`1+Inner[[...]]" becomes
		/// "NS.Outer`1+Inner". A name without '`' is returned unchanged.
		/// </summary>
		[NotNull]
		public static string GetOpenTypeName ([NotNull] string fullName)
		{
			int index = fullName.IndexOf ('`') + 1;
			if (index == 0)
				return fullName;

			while (index < fullName.Length && char.IsDigit (fullName [index]))
				index++;

			while (index < fullName.Length && fullName [index] != '[')
				index++;

			return fullName.Substring (0, index);
		}

		/// <summary>
		/// Goes down only one level: methods of the type's directly nested types are added, but not
		/// those of types nested deeper.
		/// </summary>
		[NotNull]
		public static IEnumerable<MethodMirror> GetAllMethods ([NotNull] this TypeMirror type, bool withNested = true)
		{
			var methods = type.GetMethods ();
			if (!withNested)
				return methods;

			var result = new List<MethodMirror> (methods);
			var nestedMethods = type.GetNestedTypes ().SelectMany (x => x.GetMethods ());
			result.AddRange (nestedMethods);
			return result;
		}

		[NotNull]
		public static IEnumerable<MethodMirror> GetAllMethods ([NotNull] this TypeMirror type, uint token, bool withNested = true)
		{
			// A metadata token can match several methods here because nested types are searched
			// too.
			return GetAllMethods (type, withNested).Where (x => x.MetadataToken == token);
		}

		public static TypeMirror TryGetGenericTypeDefinition ([NotNull] this TypeMirror type)
		{
			return Mono.Debugging.Soft.TypeMirrorUtil.GetGenericTypeDefinitionSafe (type);
		}

		/// <summary>
		/// Checks the type name first and reads the custom attributes only if the name does not
		/// already mark the type as generated.
		/// </summary>
		public static bool IsGeneratedType (this TypeMirror typeMirror)
		{
			if (DotNetCompilerNamingUtil.IsGeneratedTypeName (typeMirror.Name))
				return true;

			return typeMirror.GetCustomAttributes (false)
				.Any (attrMirror => attrMirror.Constructor.DeclaringType.FullName == "System.Runtime.CompilerServices.CompilerGeneratedAttribute");
		}

		public static string GetTypeName ([CanBeNull] this TypeMirror type)
		{
			if (type == null)
				return string.Empty;

			// For a generated type nested in another, cuts the last '+' segment so the enclosing
			// type is reported; "NS.Outer+Gen" gives "NS.Outer". A generated type without '+'
			// keeps its full name.
			if (IsGeneratedType (type)) {
				int nestedIndex = type.FullName.LastIndexOf ('+');
				if (nestedIndex >= 0)
					return type.FullName.Substring (0, nestedIndex);
			}

			return type.FullName;
		}

		public static string GetDisplayTypeName (string typeName, bool showFullyQualifiedTypeName)
		{
			if (typeName == null)
				return "";

			// Replacing a char with a char keeps the length, so typeName.Length still bounds the
			// replaced string.
			return TypeNamingUtil.GetDisplayTypeName (typeName.Replace ('+', '.'), 0, typeName.Length, showFullyQualifiedTypeName);
		}

		internal static string FormatTypeName (string typeName, IEvaluationOptions options)
		{
			return GetDisplayTypeName (typeName, options.ShowFullyQualifiedTypeNames);
		}
	}
}

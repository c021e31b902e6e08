/*
 * Builds model metadata (methods, modules, documents, stack traces, frames and sequence points)
 * from the records held by the protocol solution, caching each kind by id so that a repeated id
 * returns the same object. Public Load methods go through LoadInterned, which checks the cache for
 * that kind and otherwise calls the matching private Impl method. The Impl methods resolve nested
 * ids through the public loaders again, so a stack trace pulls in its frames, each frame its
 * method and sequence point, and those their modules, name parts, documents and strings. Strings
 * and session infos are read directly on each call, without caching.
 */
using System;
using DPA.Core.Model;
using DPA.Core.Model.Id;
using DPA.Core.Storage.Dal;
using JetBrains.Annotations;
using JetBrains.DataFlow;
using JetBrains.Lifetimes;
using JetBrains.Util;
using Module = DPA.Core.Model.Module;

namespace JetBrains.DPA.Protocol.Core
{
    [UsedImplicitly]
    public class InternedLoader : IMetadataLoader
    {
        private readonly DpaProtocolSolution myDpaProtocolSolution;
        private readonly DpaProtocolProcessingScope myDpaProtocolProcessingScope;
        /// <summary>
        /// There is one cache per metadata kind, each built with the loader's lifetime; only
        /// LoadInterned adds entries.
        /// </summary>
        private readonly StrongToWeakDictionary<MethodNamePartsId, global::DPA.Core.Model.MethodNameParts> myMethodNameParts;
        private readonly StrongToWeakDictionary<MethodId, global::DPA.Core.Model.Method> myMethods;
        private readonly StrongToWeakDictionary<ModuleId, global::DPA.Core.Model.Module> myModules;
        private readonly StrongToWeakDictionary<DocumentId, global::DPA.Core.Model.Document> myDocuments;
        private readonly StrongToWeakDictionary<StackTraceId, global::DPA.Core.Model.StackTrace> myStackTraces;
        private readonly StrongToWeakDictionary<StackFrameId, global::DPA.Core.Model.StackFrame> myStackFrames;
        private readonly StrongToWeakDictionary<SequencePointId, global::DPA.Core.Model.SequencePoint> mySequencePoints;

        public InternedLoader(DpaProtocolSolution dpaProtocolSolution, DpaProtocolProcessingScope dpaProtocolProcessingScope, Lifetime lifetime)
        {
            myDpaProtocolSolution = dpaProtocolSolution;
            myDpaProtocolProcessingScope = dpaProtocolProcessingScope;

            myMethodNameParts = new StrongToWeakDictionary<MethodNamePartsId, global::DPA.Core.Model.MethodNameParts>(lifetime);
            myMethods = new StrongToWeakDictionary<MethodId, global::DPA.Core.Model.Method>(lifetime);
            myModules = new StrongToWeakDictionary<ModuleId, global::DPA.Core.Model.Module>(lifetime);
            myDocuments = new StrongToWeakDictionary<DocumentId, global::DPA.Core.Model.Document>(lifetime);
            myStackTraces = new StrongToWeakDictionary<StackTraceId, global::DPA.Core.Model.StackTrace>(lifetime);
            myStackFrames = new StrongToWeakDictionary<StackFrameId, global::DPA.Core.Model.StackFrame>(lifetime);
            mySequencePoints = new StrongToWeakDictionary<SequencePointId, global::DPA.Core.Model.SequencePoint>(lifetime);
        }

        /// <summary>
        /// Returns the cached value for the id, or else calls load, stores the result and returns
        /// it. The instance is passed in as loader, so the callers' lambdas capture nothing.
        /// </summary>
        private static T LoadInterned<TLoader, TId, T>(TId id, StrongToWeakDictionary<TId, T> map, TLoader loader, Func<TLoader, TId, T> load) 
            where T : class
        {
            if (map.TryGetValue(id, out var value))
                return value;

            // On a miss, load may itself call other Load methods and fill other caches before this
            // entry is added.
            value = load(loader, id);
            map.Add(id, value);
            return value;
        }

        /// <summary>
        /// Indexes the solution's string table directly; no cache is used here.
        /// </summary>
        public string LoadString(global::DPA.Core.Model.Id.StringId id)
        {
            return myDpaProtocolSolution.Strings[id];
        }

        public global::DPA.Core.Model.MethodNameParts LoadMethodNameParts(global::DPA.Core.Model.Id.MethodNamePartsId methodNamePartsId)
        {
            return LoadInterned(methodNamePartsId, myMethodNameParts, this, (h, id) => h.LoadMethodNamePartsImpl(id));
        }

        public global::DPA.Core.Model.Method LoadMethod(global::DPA.Core.Model.Id.MethodId methodId)
        {
            return LoadInterned(methodId, myMethods, this, (h, id) => h.LoadMethodImpl(id));
        }

        public global::DPA.Core.Model.Module LoadModule(global::DPA.Core.Model.Id.ModuleId moduleId)
        {
            return LoadInterned(moduleId, myModules, this, (h, id) => h.LoadModuleImpl(id));
        }

        public global::DPA.Core.Model.Document LoadDocument(global::DPA.Core.Model.Id.DocumentId documentId)
        {
            return LoadInterned(documentId, myDocuments, this, (h, id) => h.LoadDocumentImpl(id));
        }

        public global::DPA.Core.Model.StackTrace LoadStackTrace(global::DPA.Core.Model.Id.StackTraceId stackTraceId)
        {
            return LoadInterned(stackTraceId, myStackTraces, this, (h, id) => h.LoadStackTraceImpl(id));
        }

        public global::DPA.Core.Model.StackFrame LoadStackFrame(global::DPA.Core.Model.Id.StackFrameId stackFrameId)
        {
            return LoadInterned(stackFrameId, myStackFrames, this, (h, id) => h.LoadStackFrameImpl(id));
        }


        public global::DPA.Core.Model.SequencePoint LoadSequencePoint(global::DPA.Core.Model.Id.SequencePointId sequencePointId)
        {
            return LoadInterned(sequencePointId, mySequencePoints, this, (h, id) => h.LoadSequencePointImpl(id));
        }

        /// <summary>
        /// Unlike the other loaders, this one uses no cache and reads from the processing scope
        /// rather than the solution.
        /// </summary>
        public SessionInfo LoadSessionInfo(SessionId sessionId)
        {
            return LoadSessionInfoImpl(sessionId);
        }

        private global::DPA.Core.Model.MethodNameParts LoadMethodNamePartsImpl(global::DPA.Core.Model.Id.MethodNamePartsId methodNamePartsId)
        {
            // Builds name parts from three string ids: namespace and type, name, and signature.
            var dalMethodNameParts = myDpaProtocolSolution.MethodNameParts[methodNamePartsId];

            return new global::DPA.Core.Model.MethodNameParts(methodNamePartsId,
                LoadString(dalMethodNameParts.NamespaceAndType),
                LoadString(dalMethodNameParts.Name),
                LoadString(dalMethodNameParts.Signature));
        }

        /// <summary>
        /// Resolves the module and name parts through their cached loaders. An
        /// AsyncDeclarationMethodId equal to MethodId.Empty means there is none and gives null;
        /// otherwise that method is built by calling LoadMethodImpl directly.
        /// </summary>
        private global::DPA.Core.Model.Method LoadMethodImpl(global::DPA.Core.Model.Id.MethodId methodId)
        {
            var dalMethodNameParts = myDpaProtocolSolution.Methods[methodId];

            return new global::DPA.Core.Model.Method(methodId,
                LoadModule(dalMethodNameParts.ModuleId),
                LoadMethodNameParts(dalMethodNameParts.NamePartsId),
                dalMethodNameParts.AsyncDeclarationMethodId != global::DPA.Core.Model.Id.MethodId.Empty
                    ? LoadMethodImpl(dalMethodNameParts.AsyncDeclarationMethodId)
                    : null);
        }

        private global::DPA.Core.Model.Module LoadModuleImpl(global::DPA.Core.Model.Id.ModuleId moduleId)
        {
            // A module carries only its id and its name string.
            var dalModule = myDpaProtocolSolution.Modules[moduleId];

            return new global::DPA.Core.Model.Module(moduleId,
                LoadString(dalModule.NameId));
        }

        private global::DPA.Core.Model.Document LoadDocumentImpl(global::DPA.Core.Model.Id.DocumentId documentId)
        {
            // The document's Url is a string id that gets resolved, while the checksum algorithm
            // id and the checksum are passed on unchanged.
            var dalDocument = myDpaProtocolSolution.Documents[documentId];

            return new global::DPA.Core.Model.Document(documentId,
                LoadString(dalDocument.Url),
                dalDocument.ChecksumAlgorithmId,
                dalDocument.Checksum);
        }

        /// <summary>
        /// Makes an array as long as the stored frame-id list and fills it in order, so frame 0 of
        /// the record stays frame 0. A trace with three frame ids makes three LoadStackFrame calls,
        /// each a cache hit or a fresh load. An empty list gives an empty array.
        /// </summary>
        private global::DPA.Core.Model.StackTrace LoadStackTraceImpl(global::DPA.Core.Model.Id.StackTraceId stackTraceId)
        {
            var dalStackTrace = myDpaProtocolSolution.StackTraces[stackTraceId];

            var stackFrames = new global::DPA.Core.Model.StackFrame[dalStackTrace.StackFrames.Length];

            for (var index = 0; index < stackFrames.Length; index++)
            {
                stackFrames[index] = LoadStackFrame(dalStackTrace.StackFrames[index]);
            }

            return new global::DPA.Core.Model.StackTrace(stackTraceId, stackFrames);
        }

        /// <summary>
        /// The method is always loaded. A SequencePointId equal to SequencePointId.Empty gives a
        /// null sequence point, and the IL offset is copied as stored.
        /// </summary>
        private global::DPA.Core.Model.StackFrame LoadStackFrameImpl(global::DPA.Core.Model.Id.StackFrameId stackFrameId)
        {
            var dalStackFrame = myDpaProtocolSolution.StackFrames[stackFrameId];

            return new global::DPA.Core.Model.StackFrame(stackFrameId,
                LoadMethod(dalStackFrame.MethodId),
                dalStackFrame.SequencePointId != global::DPA.Core.Model.Id.SequencePointId.Empty
                    ? LoadSequencePoint(dalStackFrame.SequencePointId)
                    : null,
                dalStackFrame.IlOffset);
        }

        private global::DPA.Core.Model.SequencePoint LoadSequencePointImpl(global::DPA.Core.Model.Id.SequencePointId sequencePointId)
        {
            // Document positions are passed on as stored; only the document id is resolved,
            // through the cached LoadDocument.
            var dalSequencePoint = myDpaProtocolSolution.SequencePoints[sequencePointId];
            
            return new global::DPA.Core.Model.SequencePoint(sequencePointId,
                dalSequencePoint.DocumentPositions,
                LoadDocument(dalSequencePoint.DocumentId));
        }

        private SessionInfo LoadSessionInfoImpl(SessionId sessionId)
        {
            // Session records come from the processing scope. The process name and path are string
            // ids, and the start timestamp is used unchanged.
            var dalSessionInfo = myDpaProtocolProcessingScope.SessionInfos[sessionId];
            
            return new SessionInfo(sessionId,
                LoadString(dalSessionInfo.ProcessName),
                LoadString(dalSessionInfo.ProcessPath),
                dalSessionInfo.StartTimestamp);
        }
    }
}

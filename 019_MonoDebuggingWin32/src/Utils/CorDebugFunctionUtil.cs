/*
 * Reads the IL method body of a function in the debuggee in one of two ways. One way locates the
 * body at the module base address plus the method's RVA in process memory. The other seeks
 * backwards from the address that ICorDebugCode reports for the IL. Both wrap a process-memory
 * stream in a binary reader, parse the IL header, and accept it only if its code size and the
 * bytes after it match the IL fetched through ICorDebugCode. On Windows the module-address way is
 * tried first and the other is the fallback; elsewhere the order is reversed, and functions with
 * edit-and-continue applied use only the ICorDebugCode way.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security;
using JetBrains.Annotations;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Diagnostics;
using JetBrains.Diagnostics.StringInterpolation;
using JetBrains.HabitatDetector;
using JetBrains.Metadata.Access;
using JetBrains.Metadata.IL;
using JetBrains.Metadata.Reader.API;
using JetBrains.Metadata.Reader.Impl;
using JetBrains.Metadata.Utils;
using JetBrains.UI.Interop;
using JetBrains.Util;
using JetBrains.Util.Logging;

namespace Mono.Debugging.Win32.Utils
{
  public static class CorDebugFunctionUtil
  {
    /// <summary>
    /// Yields the instructions of the function's IL code within the given offsets; with the
    /// defaults it starts at offset zero and has no upper bound.
    /// </summary>
    public static IEnumerable<Instruction> EnumerateILInstructions(this ICorDebugFunction function, uint startIp = 0, uint endIp = uint.MaxValue)
    {
      var reader = ICorDebugCodeUtil.EnumerateILInstructions(function.GetILCode(), startIp, endIp);
      return reader;
    }

    /// <summary>
    /// Used when only the ICorDebugFunction is known; the method specification is resolved from
    /// metadata later, in the provider. logErrorsAsWarnings lowers the logging of decode failures
    /// from error to warning.
    /// </summary>
    public static bool TryReadIlMethodBody(this ICorDebugFunction corFunction, CorDebuggerSession session, out IMethodBody methodBody, bool logErrorsAsWarnings = false)
    {
      var ilFunction = new CorMethodBodyProvider(session, corFunction, logErrorsAsWarnings).TryReadIlMethodBody(out MethodBody resultedResult);
      methodBody = resultedResult;
      return ilFunction;
    }

    /// <summary>
    /// Used when the method specification is already known. The module base address is fetched here
    /// and handed to the provider, so the provider does not query the function's module itself.
    /// </summary>
    public static bool TryReadIlMethodBody(this MethodSpecification methodSpecification, ICorDebugModule module, CorDebuggerSession session, ICorDebugFunction function, out MethodBody methodBody)
    {
      module.GetBaseAddress(out var moduleBaseAddress).AssertSucceeded();

      var ilFunction = new CorMethodBodyProvider(session, methodSpecification, moduleBaseAddress, function).TryReadIlMethodBody(out MethodBody resultedResult);
      methodBody = resultedResult;
      return ilFunction;
    }

    /// <summary>
    /// Holds the state for reading one function's body: the inputs plus lazily cached IL size and
    /// bytes. The public methods create a new instance per read, so these caches never outlive one
    /// call.
    /// </summary>
    private class CorMethodBodyProvider
    {
      public CorMethodBodyProvider(CorDebuggerSession session, ICorDebugFunction corFunction, bool logErrorsAsWarnings)
      {
        myCorFunction = corFunction ?? throw new System.ArgumentException(nameof(corFunction));
        myLogErrorsAsWarnings = logErrorsAsWarnings;
        mySession = session;
      }

      /// <summary>
      /// This constructor leaves myLogErrorsAsWarnings false, so decode failures are logged as
      /// errors.
      /// </summary>
      public CorMethodBodyProvider(CorDebuggerSession session, MethodSpecification methodSpecification, ulong moduleBaseAddress, ICorDebugFunction corFunction)
      {
        mySession = session;
        myMethodSpecification = methodSpecification;
        myModuleBaseAddress = moduleBaseAddress;
        myCorFunction = corFunction ?? throw new System.ArgumentException(nameof(corFunction));
      }

      /// <summary>
      /// The IL size reported by ICorDebugCode is fetched once and reused by every header check.
      /// </summary>
      private uint GetCodeSize()
      {
        if (myCodeSize.HasValue)
          return myCodeSize.Value;

        myCorFunction.GetILCode().GetSize(out var codeSize).AssertSucceeded();
        myCodeSize = codeSize;
        return myCodeSize.Value;
      }

      /// <summary>
      /// Fetches the whole IL once into a buffer sized by GetCodeSize; uint.MaxValue as the end
      /// offset leaves the buffer length as the only limit.
      /// </summary>
      private byte[] GetILCode()
      {
        if (myILCode != null)
          return myILCode;
        var ilCode = new byte[(int) GetCodeSize()];

        myCorFunction.GetILCode().GetCode(0, uint.MaxValue, (uint) ilCode.Length, ilCode, out _);
        return myILCode = ilCode;
      }

      /// <summary>
      /// A header passes when its CodeMask shares a bit with the expected mask (any mask when none
      /// is given) and its code size equals the debugger's IL size. For example, FatFormat |
      /// TinyFormat accepts either format, while TinyFormat alone rejects a fat header.
      /// </summary>
      private bool VerifyHeader(ILMethodBodyHeader header, ILMethodFlags? expectedCodeMask)
      {
        bool CodeMaskMatch()
        {
          var codeMaskMatch = !expectedCodeMask.HasValue || (header.CodeMask & expectedCodeMask.Value) != 0;
          return codeMaskMatch;
        }

        return CodeMaskMatch() && GetCodeSize() == header.CodeSize;
      }

      /// <summary>
      /// Starts from the address ICorDebugCode gives for the first IL instruction rather than from
      /// the module RVA. It throws on any failure, so callers go through
      /// GetIlMethodBodyViaCorFunctionInterfaceSafe.
      /// </summary>
      private ILMethodBody GetIlMethodBodyViaCorFunctionInterface(MethodSpecification methodSpecification)
      {
        var ilCode = myCorFunction.GetILCode();
        ilCode.GetAddress(out ulong startIlCodeAddress).AssertSucceeded();

        if (!TrySeekToHeader(startIlCodeAddress, out var memoryReader, out var headerInfo))
          throw new VerificationException("Failed to read method metadata").WithSensitiveData("MethodSpecification", methodSpecification.ToString());
        ourLogger.WhenTrace()?.Log($"{methodSpecification}, IlCode.GetSize(): {GetCodeSize()}, HeaderInfo: ({headerInfo})");
        var metadataAccess = methodSpecification.OwnerType.NotNull(expression: "methodSpecification.OwnerType").Type.Assembly?.MetadataAccess;
        if (!TryGetIlMethodBody(memoryReader, metadataAccess, out var methodBody, methodSpecification.ToString()))
          throw new System.Exception("Can't find IL code of a method").WithSensitiveData("MethodSpecification", methodSpecification.ToString());
        return methodBody;
      }

      /// <summary>
      /// On success the reader is left at the header start, so decoding reads the header again. For
      /// code at 0x1000, the reader base is 0xFF4: a 12-byte fat header would begin there, and a
      /// 1-byte tiny header would sit at 0xFFF.
      /// </summary>
      private bool TrySeekToHeader(ulong startIlCodeAddress, out IBinaryReader memoryReader, out ILMethodBodyHeader? header)
      {
        // Decode a meta-information about an IL function body:
        // `startIlCodeAddress` points to the code address of the first instruction of a method, so the header will
        // be between 1 and 12 bytes before the start. We don't know where exactly it is so we may read a few times.
        // First, try offset of 12 bytes, and if we fail to read method metadata at that position try an offset of 1 byte
        var offset = startIlCodeAddress - 12ul;
        memoryReader = GetMemoryReader(offset);

        header = ILMethodBodyHeader.TryRead(memoryReader);
        // The first probe accepts either format, since a 12-byte fat header ending at the code
        // starts exactly at offset 0.
        if (header != null && VerifyHeader(header.Value, ILMethodFlags.FatFormat | ILMethodFlags.TinyFormat) && VerifyCode(header.Value, memoryReader))
        {
          // TryRead and VerifyCode advanced the reader, so it is rewound to the header for
          // decoding.
          memoryReader.Position = 0;
          return true;
        }

        // A tiny header is a single byte, so it must be the last byte of the 12-byte gap, at index
        // 11.
        memoryReader.Position = 11;
        header = ILMethodBodyHeader.TryRead(memoryReader);
        // Only a tiny header is valid at this position.
        if (header != null && VerifyHeader(header.Value, ILMethodFlags.TinyFormat) && VerifyCode(header.Value, memoryReader))
        {
          memoryReader.Position = 11;
          return true;
        }

        memoryReader.Position = 0;  // Restoring initial position
        header = null;
        return false;
      }

      /// <summary>
      /// Relies on TryRead having left the reader just past the header, then compares the next
      /// CodeSize bytes with the IL from ICorDebugCode. A stray byte pattern that happens to parse
      /// as a header is therefore rejected unless the real code follows it.
      /// </summary>
      private bool VerifyCode(ILMethodBodyHeader header, IBinaryReader memoryReader)
      {
        return memoryReader.ReadBytes(header.CodeSize).AsSpan().SequenceEqual(GetILCode());
      }

      /// <summary>
      /// A missing assembly still throws here, outside the catch. When CatchWarn yields null, body
      /// stays null and false is returned.
      /// </summary>
      private bool GetIlMethodBodyViaCorFunctionInterfaceSafe(MethodSpecification methodSpec, out MethodBody body)
      {
        var assembly = methodSpec.Method.NotNull(expression: "methodSpec.Method").Assembly ?? throw new System.Exception("Can't get an assembly metadata").WithSensitiveData("MethodSpecification", methodSpec.ToString());
        body = null;

        var ilBody = ourLogger.CatchWarn(() => GetIlMethodBodyViaCorFunctionInterface(methodSpec));
        if (ilBody != null)
        {
          body = new MethodBody(ilBody, methodSpec.Method, assembly);
          return true;
        }
        return false;
      }

      /// <summary>
      /// startMethodAddress is the header itself (module base plus RVA), so the header is read at
      /// offset 0 and either format is accepted.
      /// </summary>
      private ILMethodBody GetIlMethodBodyForFunction(ulong startMethodAddress, MethodSpecification methodSpecification)
      {
        var memoryReader = GetMemoryReader(startMethodAddress);

        var header = ILMethodBodyHeader.TryRead(memoryReader);
        if (header == null || !VerifyHeader(header.Value, null) || !VerifyCode(header.Value, memoryReader))
          throw new VerificationException("Failed to read method metadata").WithSensitiveData("MethodSpecification", methodSpecification.ToString());
        // Rewinds past the header and code that verification consumed, so DecodeMethodBody starts
        // at the header.
        memoryReader.Position = 0;

        var metadataAccess = methodSpecification.OwnerType.NotNull(expression: "methodSpecification.OwnerType").Type.Assembly?.MetadataAccess;
        if (!TryGetIlMethodBody(memoryReader, metadataAccess, out var ilFunction, methodSpecification.ToString()))
          throw new System.InvalidOperationException("Couldn't read IL method body").WithSensitiveData("MethodSpecification", methodSpecification.ToString());
        return ilFunction;
      }

      /// <summary>
      /// Decodes from the reader's current position, and no exception leaves this method.
      /// End-of-stream and index errors get an extra warning naming the method; then every
      /// exception is logged as a warning or an error, depending on myLogErrorsAsWarnings.
      /// </summary>
      private bool TryGetIlMethodBody(IBinaryReader memoryReader, IMetadataAccess metadataAccess, out ILMethodBody methodBody, string logSuffix = "")
      {
        try
        {
          methodBody = ILMethodBody.DecodeMethodBody(metadataAccess, memoryReader);
          return true;
        }
        catch (System.Exception e)
        {
          if (e is EndOfStreamException || e is System.IndexOutOfRangeException)
          {
            ourLogger.Warn($"Can't read method body {logSuffix}");
          }

          if (myLogErrorsAsWarnings)
            ourLogger.Warn(e);
          else
            ourLogger.Error(e);
        }

        methodBody = null;
        return false;
      }

      /// <summary>
      /// Reads process memory from the given address through a stream limited to
      /// MaxMethodBodyLength, buffered in BufferSize chunks.
      /// </summary>
      private IBinaryReader GetMemoryReader(ulong startMethodAddress)
      {
        return BinaryReaders.FromStream(new ProcessMemoryReadStream(mySession.CorProcess, startMethodAddress, MaxMethodBodyLength), BufferSize);
      }

      /// <summary>
      /// Extern methods return false with a null body. Otherwise the result depends on whether
      /// edit-and-continue was applied and on the platform, and each way is a fallback for the
      /// other.
      /// </summary>
      public bool TryReadIlMethodBody(out MethodBody body)
      {
        body = null;
        // myMethodSpecification is set only by the second constructor; otherwise it is resolved
        // from the function's metadata, and the method throws if that fails.
        var methodSpec = myMethodSpecification ?? CorMetadataUtil.GetMethodInfo(myCorFunction, mySession) ?? throw new System.Exception("Can't get method info. myMethodSpecification is null");
        if (methodSpec.Method.NotNull(expression: "methodSpec.Method").IsExtern)
          return false;
        var assembly = methodSpec.Method.Assembly ?? throw new System.Exception("Can't get an assembly metadata").WithSensitiveData("MethodSpecification", methodSpec.ToString());
        // After edit-and-continue, only the ICorDebugCode way is used, and the module RVA way is
        // skipped.
        if (myCorFunction.IsEncAppliedTo())
        {
          ourLogger.WhenTrace()?.Log("Enc was applied to the function, trying to read its body taking it into account");
          return GetIlMethodBodyViaCorFunctionInterfaceSafe(methodSpec, out body);
        }
       
        // Absolute address is base plus CodeRva, e.g. base 0x10000000 and RVA 0x2050 give
        // 0x10002050; verification failures there throw.
        MethodBody ReadingBasedOnModuleAddress()
        {
          ulong moduleBaseAddress;
          if (myModuleBaseAddress != null)
            moduleBaseAddress = myModuleBaseAddress.Value;
          else
            myCorFunction.GetModule().GetBaseAddress(out moduleBaseAddress).AssertSucceeded();


          var functionAbsoluteStartAddress = moduleBaseAddress + methodSpec.Method.CodeRva;
          var ilFunction = GetIlMethodBodyForFunction(functionAbsoluteStartAddress, methodSpec);

          var bodyLocal = new MethodBody(ilFunction, methodSpec.Method, assembly);

          return bodyLocal;
        }

        // On Windows the module-address way runs first; any exception is logged as a warning and
        // the ICorDebugCode way is tried.
        if (PlatformUtil.RuntimePlatform == JetPlatform.Windows)
        {
          try
          {
            body = ReadingBasedOnModuleAddress();
            return true;
          }
          catch (System.Exception e)
          {
            ourLogger.Warn(e.Message);
            return GetIlMethodBodyViaCorFunctionInterfaceSafe(methodSpec, out body);
          }
        }

        // On other platforms the order is reversed, and false is returned only when both ways
        // fail.
        if (!GetIlMethodBodyViaCorFunctionInterfaceSafe(methodSpec, out body))
        {
          try
          {
            body = ReadingBasedOnModuleAddress();
          }
          catch (System.Exception e)
          {
            ourLogger.Warn(e.Message);
            return false;
          }
        }

        return true;
      }
      
      private static readonly ILogger ourLogger = Logger.GetLogger<CorMethodBodyProvider>();
      
      private readonly ICorDebugFunction myCorFunction;
      private readonly bool myLogErrorsAsWarnings;
      private readonly CorDebuggerSession mySession;
      private readonly MethodSpecification myMethodSpecification;
      private readonly ulong? myModuleBaseAddress;

      private uint? myCodeSize;
      [CanBeNull] private byte[] myILCode;
      private const int BufferSize = 1024;
      /// <summary>
      /// The memory window is capped at 16384 bytes per read, so a body that runs past it makes
      /// decoding fail.
      /// </summary>
      private const int MaxMethodBodyLength = 16384;
    }
  }
}

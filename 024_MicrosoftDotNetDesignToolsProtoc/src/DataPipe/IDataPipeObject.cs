/*
 * Lets a type read and write its own properties through the data pipe.
 */
namespace Microsoft.DotNet.DesignTools.Protocol.DataPipe
{
    public interface IDataPipeObject
    {
        void ReadProperties(IDataPipeReader reader);

        void WriteProperties(IDataPipeWriter writer);
    }
}

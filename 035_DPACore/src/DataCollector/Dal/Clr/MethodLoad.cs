/*
 * Records one loaded managed method as an immutable value: two integer indexes, a token, a size, a
 * start address, three descriptive strings and a call tree node reference. Each is set by the
 * constructor or an init accessor and cannot change once construction ends. Equality, hashing and
 * deconstruction walk the nine fields in the constructor's order, so two loads are equal only when
 * every field matches. ManagedMethodIndex and ManagedModuleIndex have the same names and types as
 * the index fields carried by MethodOffsets and ModuleLoad in this namespace.
 */
namespace DPA.Core.DataCollector.Dal.Clr
{
    using System;

    public readonly struct MethodLoad : IEquatable<MethodLoad>
    {
        private readonly int _managedMethodIndex;
        private readonly int _managedModuleIndex;
        private readonly uint _token;
        private readonly uint _size;
        private readonly ulong _startAddress;
        private readonly string _namespaceAndType;
        private readonly string _name;
        private readonly string _signature;
        private readonly uint _callTreeNodeReference;

        /// <summary>
        /// Copies each argument into its field without any check. Null strings are stored as given;
        /// they later print as empty text and hash to zero.
        /// </summary>
        public MethodLoad(
            int ManagedMethodIndex,
            int ManagedModuleIndex,
            uint Token,
            uint Size,
            ulong StartAddress,
            string NamespaceAndType,
            string Name,
            string Signature,
            uint CallTreeNodeReference
        )
        {
            _managedMethodIndex = ManagedMethodIndex;
            _managedModuleIndex = ManagedModuleIndex;
            _token = Token;
            _size = Size;
            _startAddress = StartAddress;
            _namespaceAndType = NamespaceAndType;
            _name = Name;
            _signature = Signature;
            _callTreeNodeReference = CallTreeNodeReference;
        }

        /// <summary>
        /// Each init accessor lets an object initializer or a with expression replace one field
        /// right after construction. The readonly fields still block any change after that point.
        /// </summary>
        public int ManagedMethodIndex
        {
            get => _managedMethodIndex;
            init => _managedMethodIndex = value;
        }

        public int ManagedModuleIndex
        {
            get => _managedModuleIndex;
            init => _managedModuleIndex = value;
        }

        public uint Token
        {
            get => _token;
            init => _token = value;
        }

        public uint Size
        {
            get => _size;
            init => _size = value;
        }

        public ulong StartAddress
        {
            get => _startAddress;
            init => _startAddress = value;
        }

        public string NamespaceAndType
        {
            get => _namespaceAndType;
            init => _namespaceAndType = value;
        }

        public string Name
        {
            get => _name;
            init => _name = value;
        }

        public string Signature
        {
            get => _signature;
            init => _signature = value;
        }

        public uint CallTreeNodeReference
        {
            get => _callTreeNodeReference;
            init => _callTreeNodeReference = value;
        }

        /// <summary>
        /// Token and StartAddress are printed as uppercase hexadecimal with no prefix, and every
        /// other field as decimal or plain text. For example, Token 255 and StartAddress 4096
        /// appear as FF and 1000.
        /// </summary>
        public override string ToString()
        {
            return $"MethodLoad {{ {"ManagedMethodIndex"}: {ManagedMethodIndex}, {"ManagedModuleIndex"}: {ManagedModuleIndex}, {"Token"}: {Token:X}, {"Size"}: {Size}, {"StartAddress"}: {StartAddress:X}, {"NamespaceAndType"}: {NamespaceAndType}, {"Name"}: {Name}, {"Signature"}: {Signature}, {"CallTreeNodeReference"}: {CallTreeNodeReference} }}";
        }

        /// <summary>
        /// Writes all nine fields as Name = value pairs, with Token and StartAddress in decimal
        /// here, and always returns true.
        /// </summary>
        private bool PrintMembers(System.Text.StringBuilder builder)
        {
            builder.Append("ManagedMethodIndex = ");
            builder.Append(ManagedMethodIndex.ToString());
            builder.Append(", ManagedModuleIndex = ");
            builder.Append(ManagedModuleIndex.ToString());
            builder.Append(", Token = ");
            builder.Append(Token.ToString());
            builder.Append(", Size = ");
            builder.Append(Size.ToString());
            builder.Append(", StartAddress = ");
            builder.Append(StartAddress.ToString());
            builder.Append(", NamespaceAndType = ");
            builder.Append(NamespaceAndType);
            builder.Append(", Name = ");
            builder.Append(Name);
            builder.Append(", Signature = ");
            builder.Append(Signature);
            builder.Append(", CallTreeNodeReference = ");
            builder.Append(CallTreeNodeReference.ToString());
            return true;
        }

        public static bool operator !=(MethodLoad left, MethodLoad right)
        {
            return !(left == right);
        }

        public static bool operator ==(MethodLoad left, MethodLoad right)
        {
            return left.Equals(right);
        }

        /// <summary>
        /// Starts from ManagedMethodIndex and, for each following field in constructor order,
        /// multiplies the running value by -1521134295 and adds that field's hash. Swapping values
        /// between two fields therefore changes the result. An int or uint hashes to its own bits,
        /// a ulong to its low and high halves combined by exclusive or, and a null string to zero.
        /// String hashes on .NET Core differ between process runs, so the result should not be
        /// stored.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = System.Collections.Generic.EqualityComparer<int>.Default.GetHashCode(_managedMethodIndex) * -1521134295 + System.Collections.Generic.EqualityComparer<int>.Default.GetHashCode(_managedModuleIndex);
            int tokenHash = System.Collections.Generic.EqualityComparer<uint>.Default.GetHashCode(_token);
            int sizeHash = System.Collections.Generic.EqualityComparer<uint>.Default.GetHashCode(_size);
            int startAddressHash = System.Collections.Generic.EqualityComparer<ulong>.Default.GetHashCode(_startAddress);
            var equalityComparer = System.Collections.Generic.EqualityComparer<string>.Default;
            return ((((((hash * -1521134295 + tokenHash) * -1521134295 + sizeHash) * -1521134295 + startAddressHash) * -1521134295 + equalityComparer.GetHashCode(_namespaceAndType)) * -1521134295 + System.Collections.Generic.EqualityComparer<string>.Default.GetHashCode(_name)) * -1521134295 + System.Collections.Generic.EqualityComparer<string>.Default.GetHashCode(_signature)) * -1521134295 + System.Collections.Generic.EqualityComparer<uint>.Default.GetHashCode(_callTreeNodeReference);
        }

        public override bool Equals(object? obj)
        {
            return obj is MethodLoad && Equals((MethodLoad)obj);
        }

        /// <summary>
        /// Compares the fields in constructor order and stops at the first mismatch, checking the
        /// numeric fields before the three strings. Strings compare ordinally and case-sensitively,
        /// and two null strings count as equal.
        /// </summary>
        public bool Equals(MethodLoad other)
        {
            return System.Collections.Generic.EqualityComparer<int>.Default.Equals(_managedMethodIndex, other._managedMethodIndex) && System.Collections.Generic.EqualityComparer<int>.Default.Equals(_managedModuleIndex, other._managedModuleIndex) && System.Collections.Generic.EqualityComparer<uint>.Default.Equals(_token, other._token) && System.Collections.Generic.EqualityComparer<uint>.Default.Equals(_size, other._size) && System.Collections.Generic.EqualityComparer<ulong>.Default.Equals(_startAddress, other._startAddress) && System.Collections.Generic.EqualityComparer<string>.Default.Equals(_namespaceAndType, other._namespaceAndType) && System.Collections.Generic.EqualityComparer<string>.Default.Equals(_name, other._name) && System.Collections.Generic.EqualityComparer<string>.Default.Equals(_signature, other._signature) && System.Collections.Generic.EqualityComparer<uint>.Default.Equals(_callTreeNodeReference, other._callTreeNodeReference);
        }

        /// <summary>
        /// Allows var (method, module, token, size, start, type, name, signature, node) = load,
        /// with the outputs in constructor order.
        /// </summary>
        public void Deconstruct(out int ManagedMethodIndex, out int ManagedModuleIndex, out uint Token, out uint Size, out ulong StartAddress, out string NamespaceAndType, out string Name, out string Signature, out uint CallTreeNodeReference)
        {
            ManagedMethodIndex = this.ManagedMethodIndex;
            ManagedModuleIndex = this.ManagedModuleIndex;
            Token = this.Token;
            Size = this.Size;
            StartAddress = this.StartAddress;
            NamespaceAndType = this.NamespaceAndType;
            Name = this.Name;
            Signature = this.Signature;
            CallTreeNodeReference = this.CallTreeNodeReference;
        }
    }
}

/*
 * Extension methods on IDataPipeReader that turn named properties into pointer-sized integers,
 * System.Drawing colors and geometry, design-session identifiers, type identities, arbitrary
 * objects and typed protocol objects. Each family has a strict reader and a lenient reader. The
 * lenient one ends in OrDefault or OrNull and falls back when the reader reports the property as
 * absent. Composite values are read by opening a nested reader tagged with an expected type name
 * and pulling fields from it by name. The ReadAs variants call the matching strict or lenient
 * method and widen the result to a nullable. No state is kept between calls, so every method
 * stands alone.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;

namespace Microsoft.DotNet.DesignTools.Protocol.DataPipe
{
    /// <summary>
    /// Every helper builds on the reader's primitive, nested-data and object calls, so the wire
    /// shape of each composite is set by the property names used here. Changing a name breaks
    /// compatibility with the writing side.
    /// </summary>
    public static class DataPipeReaderExtensions
    {
        /// <summary>
        /// Missing-property behaviour is decided by ReadBooleanOrDefault. This overload only fixes
        /// the fallback at true, which suits flags that are on unless stated otherwise.
        /// </summary>
        public static bool ReadBooleanOrTrue(this IDataPipeReader reader, string propertyName)
        {
            return reader.ReadBooleanOrDefault(propertyName: propertyName, defaultValue: true);
        }

        /// <summary>
        /// Same as ReadBooleanOrTrue, but the fallback is false.
        /// </summary>
        public static bool ReadBooleanOrFalse(this IDataPipeReader reader, string propertyName)
        {
            return reader.ReadBooleanOrDefault(propertyName: propertyName, defaultValue: false);
        }
        /// <summary>
        /// Pointers travel as 64-bit unsigned values whatever the process bitness, so the wire
        /// format matches across 32-bit and 64-bit hosts.
        /// </summary>
        public static IntPtr ReadIntPtr(
            this IDataPipeReader reader,
            string propertyName = null)
        {
            // The unchecked cast from ulong to long keeps the bit pattern, so a negative handle
            // survives the round trip. In a 32-bit process, new IntPtr(long) throws
            // OverflowException when the value does not fit in 32 bits.
            return new IntPtr((long)(reader ?? throw new ArgumentNullException(nameof(reader))).ReadUInt64(propertyName: propertyName));
        }

        /// <summary>
        /// The supplied default is sent down as a ulong, and it is also returned directly when the
        /// reader yields null.
        /// </summary>
        public static IntPtr ReadIntPtrOrDefault(
            this IDataPipeReader reader,
            string propertyName,
            IntPtr defaultValue = default)
        {
            // IntPtr is converted through long to ulong so that negative values keep their bits.
            // For example, IntPtr(-1) becomes long -1, then ulong 18446744073709551615, and
            // converts back to -1.
            var value = (ulong?)(reader ?? throw new ArgumentNullException(nameof(reader))).ReadUInt64OrDefault(
                propertyName: propertyName,
                defaultValue: (ulong)(long)defaultValue);

            // A null result returns the caller's IntPtr unchanged, with no conversion. Any other
            // value is rebuilt through long, just as in ReadIntPtr.
            return value == null
                ? defaultValue
                : new IntPtr((long)value);
        }

        /// <summary>
        /// Unsigned counterpart of ReadIntPtr. No sign reinterpretation is needed because the wire
        /// type is already unsigned.
        /// </summary>
        public static UIntPtr ReadUIntPtr(
            this IDataPipeReader reader,
            string propertyName = null)
        {
            // new UIntPtr(ulong) throws OverflowException in a 32-bit process when the value
            // exceeds 32 bits.
            return new UIntPtr((reader ?? throw new ArgumentNullException(nameof(reader))).ReadUInt64(propertyName: propertyName));
        }

        /// <summary>
        /// ToUInt64 widens the default losslessly on any platform before it is passed to the reader
        /// as the fallback.
        /// </summary>
        public static UIntPtr ReadUIntPtrOrDefault(
            this IDataPipeReader reader,
            string propertyName,
            UIntPtr defaultValue = default)
        {
            // The result is compared with null, so ReadUInt64OrDefault is expected to yield a
            // nullable that is null when no value is available.
            var value = (reader ?? throw new ArgumentNullException(nameof(reader))).ReadUInt64OrDefault(
                propertyName: propertyName,
                defaultValue: defaultValue.ToUInt64());

            // Null yields the caller's UIntPtr exactly. Otherwise the ulong is narrowed back
            // through the UIntPtr constructor.
            return value == null
                ? defaultValue
                : new UIntPtr((ulong)value);
        }

        /// <summary>
        /// The result is never null here. The nullable return type only lets callers assign
        /// straight into IntPtr? fields. Exceptions from ReadIntPtr propagate unchanged.
        /// </summary>
        public static IntPtr? ReadAsIntPtr(
            this IDataPipeReader reader,
            string propertyName = null)
        {
            try
            {
                return reader.ReadIntPtr(propertyName: propertyName);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// A null default is replaced by IntPtr.Zero before the call, so a missing property gives
        /// IntPtr.Zero rather than null.
        /// </summary>
        public static IntPtr? ReadAsIntPtrOrDefault(
            this IDataPipeReader reader,
            string propertyName,
            IntPtr? defaultValue = default)
        {
            try
            {
                return reader.ReadIntPtrOrDefault(propertyName: propertyName, defaultValue: defaultValue ?? default);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Nullable wrapper over ReadUIntPtr. It never returns null, and any exception from the
        /// reader reaches the caller as thrown.
        /// </summary>
        public static UIntPtr? ReadAsUIntPtr(
            this IDataPipeReader reader,
            string propertyName = null)
        {
            try
            {
                return reader.ReadUIntPtr(propertyName: propertyName);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// A null default collapses to UIntPtr.Zero, so callers cannot tell a missing property from
        /// an explicit zero.
        /// </summary>
        public static UIntPtr? ReadAsUIntPtrOrDefault(
            this IDataPipeReader reader,
            string propertyName,
            UIntPtr? defaultValue = default)
        {
            try
            {
                return reader.ReadUIntPtrOrDefault(propertyName: propertyName, defaultValue: defaultValue ?? default);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Colors are carried as one 32-bit ARGB integer, with alpha in the top byte. Opaque red,
        /// for example, is 0xFFFF0000, which is -65536 as an int.
        /// </summary>
        public static Color ReadColor(
            this IDataPipeReader reader,
            string propertyName = null)
        {
            // Color.FromArgb always produces an unnamed color. A value written from a named or
            // system color comes back with the same channels but does not compare equal to the
            // named original.
            return Color.FromArgb(
                argb: (reader ?? throw new ArgumentNullException(nameof(reader))).ReadInt32(
                    propertyName: propertyName));
        }

        /// <summary>
        /// The default is packed with ToArgb for the reader. Color.Empty packs to 0, the same as
        /// transparent black.
        /// </summary>
        public static Color ReadColorOrDefault(
            this IDataPipeReader reader,
            string propertyName,
            Color defaultValue = default)
        {
            // The packed default goes to ReadInt32OrDefault as its fallback. Only a null result
            // selects the caller's Color object itself.
            var value = (reader ?? throw new ArgumentNullException(nameof(reader))).ReadInt32OrDefault(
                propertyName: propertyName,
                defaultValue: defaultValue.ToArgb());

            // Null returns the caller's Color as given, name included. Any integer goes through
            // FromArgb, so if the reader echoes back the packed default of Color.Empty, the result
            // is an unnamed transparent black and not Color.Empty.
            return value == null
                ? defaultValue
                : Color.FromArgb(argb: (int)value);
        }

        /// <summary>
        /// A point is a nested record tagged with the Point type name and holding X and Y. Whether
        /// a missing record or a wrong tag throws is decided by ReadNestedData.
        /// </summary>
        public static Point ReadPoint(
            this IDataPipeReader reader,
            string propertyName = null)
        {
            var pointReader = (reader ?? throw new ArgumentNullException(nameof(reader))).ReadNestedData(
                typeName: TypeNames.System.Point,
                propertyName: propertyName);

            // A coordinate absent from the nested record reads as 0 instead of failing, so a
            // record with only X = 7 gives (7, 0).
            return new Point(x: pointReader.ReadInt32OrDefault(PropertyNames.X) ?? 0,
                             y: pointReader.ReadInt32OrDefault(PropertyNames.Y) ?? 0);
        }

        /// <summary>
        /// The caller's default is used only when the whole nested record is absent. It does not
        /// fill in missing fields.
        /// </summary>
        public static Point ReadPointOrDefault(
            this IDataPipeReader reader,
            string propertyName,
            Point defaultValue = default)
        {
            // ReadNestedDataOrNull returns null rather than a reader when the property is absent,
            // and that null is what selects the default below.
            var value = (reader ?? throw new ArgumentNullException(nameof(reader))).ReadNestedDataOrNull(
                typeName: TypeNames.System.Point,
                propertyName: propertyName);

            // If the record exists but lacks a field, that field becomes 0, not the default's
            // coordinate. With a default of (5, 5) and a record holding only X = 3, the result is
            // (3, 0).
            return value == null
                ? defaultValue
                : new Point(x: value.ReadInt32OrDefault(PropertyNames.X) ?? 0,
                            y: value.ReadInt32OrDefault(PropertyNames.Y) ?? 0);
        }

        /// <summary>
        /// Floating-point version of ReadPoint. It reads X and Y as singles from a record tagged
        /// with the PointF type name.
        /// </summary>
        public static PointF ReadPointF(
            this IDataPipeReader reader,
            string propertyName = null)
        {
            var pointReader = (reader ?? throw new ArgumentNullException(nameof(reader))).ReadNestedData(
                typeName: TypeNames.System.PointF,
                propertyName: propertyName);

            // Missing X or Y fall back to 0.0f, independently of each other.
            return new PointF(x: pointReader.ReadSingleOrDefault(PropertyNames.X) ?? 0.0f,
                              y: pointReader.ReadSingleOrDefault(PropertyNames.Y) ?? 0.0f);
        }

        /// <summary>
        /// The same whole-record-or-nothing rule as ReadPointOrDefault, using singles.
        /// </summary>
        public static PointF ReadPointFOrDefault(
            this IDataPipeReader reader,
            string propertyName,
            PointF defaultValue = default)
        {
            // A null nested reader means the PointF property is absent, and only then is
            // defaultValue returned.
            var value = (reader ?? throw new ArgumentNullException(nameof(reader))).ReadNestedDataOrNull(
                typeName: TypeNames.System.PointF,
                propertyName: propertyName);

            // When the record is present, each missing coordinate becomes 0.0f and is not taken
            // from defaultValue.
            return value == null
                ? defaultValue
                : new PointF(x: value.ReadSingleOrDefault(PropertyNames.X) ?? 0.0f,
                             y: value.ReadSingleOrDefault(PropertyNames.Y) ?? 0.0f);
        }

        /// <summary>
        /// A rectangle is a nested record with X, Y, Width and Height, and each one independently
        /// falls back to 0.
        /// </summary>
        public static Rectangle ReadRectangle(
            this IDataPipeReader reader,
            string propertyName = null)
        {
            // The nested reader is tagged with the Rectangle type name, so the data must have been
            // written under that tag.
            var rectReader = (reader ?? throw new ArgumentNullException(nameof(reader))).ReadNestedData(
                typeName: TypeNames.System.Rectangle,
                propertyName: propertyName);

            // No validation is applied, so negative widths or heights are passed straight to the
            // Rectangle constructor.
            return new Rectangle(x: rectReader.ReadInt32OrDefault(PropertyNames.X) ?? 0,
                                 y: rectReader.ReadInt32OrDefault(PropertyNames.Y) ?? 0,
                                 width: rectReader.ReadInt32OrDefault(PropertyNames.Width) ?? 0,
                                 height: rectReader.ReadInt32OrDefault(PropertyNames.Height) ?? 0);
        }

        /// <summary>
        /// Returns defaultValue only when the whole Rectangle record is missing.
        /// </summary>
        public static Rectangle ReadRectangleOrDefault(
            this IDataPipeReader reader,
            string propertyName,
            Rectangle defaultValue = default)
        {
            // Null from ReadNestedDataOrNull is the only path to defaultValue.
            var value = (reader ?? throw new ArgumentNullException(nameof(reader))).ReadNestedDataOrNull(
                typeName: TypeNames.System.Rectangle,
                propertyName: propertyName);

            // If the record exists, absent fields become 0 rather than the default's. With a
            // default of (1, 1, 10, 10) and a record holding only Width = 4, the result is (0, 0,
            // 4, 0).
            return value == null
                ? defaultValue
                : new Rectangle(x: value.ReadInt32OrDefault(PropertyNames.X) ?? 0,
                                y: value.ReadInt32OrDefault(PropertyNames.Y) ?? 0,
                                width: value.ReadInt32OrDefault(PropertyNames.Width) ?? 0,
                                height: value.ReadInt32OrDefault(PropertyNames.Height) ?? 0);
        }

        /// <summary>
        /// Single-precision rectangle. All four fields are read with ReadSingleOrDefault and
        /// default to 0.0f.
        /// </summary>
        public static RectangleF ReadRectangleF(
            this IDataPipeReader reader,
            string propertyName = null)
        {
            // The nested data must carry the RectangleF type name, which is distinct from the
            // Rectangle tag.
            var rectReader = (reader ?? throw new ArgumentNullException(nameof(reader))).ReadNestedData(
                typeName: TypeNames.System.RectangleF,
                propertyName: propertyName);

            // Each coordinate and dimension falls back to 0.0f on its own, so partial records
            // still produce a rectangle.
            return new RectangleF(x: rectReader.ReadSingleOrDefault(PropertyNames.X) ?? 0.0f,
                                  y: rectReader.ReadSingleOrDefault(PropertyNames.Y) ?? 0.0f,
                                  width: rectReader.ReadSingleOrDefault(PropertyNames.Width) ?? 0.0f,
                                  height: rectReader.ReadSingleOrDefault(PropertyNames.Height) ?? 0.0f);
        }

        /// <summary>
        /// The fallback applies only when the RectangleF record itself is absent.
        /// </summary>
        public static RectangleF ReadRectangleFOrDefault(
            this IDataPipeReader reader,
            string propertyName,
            RectangleF defaultValue = default)
        {
            // Null from ReadNestedDataOrNull is the only case that yields defaultValue.
            var value = (reader ?? throw new ArgumentNullException(nameof(reader))).ReadNestedDataOrNull(
                typeName: TypeNames.System.RectangleF,
                propertyName: propertyName);

            // When present, each missing field becomes 0.0f and is not taken from defaultValue.
            return value == null
                ? defaultValue
                : new RectangleF(x: value.ReadSingleOrDefault(PropertyNames.X) ?? 0.0f,
                                 y: value.ReadSingleOrDefault(PropertyNames.Y) ?? 0.0f,
                                 width: value.ReadSingleOrDefault(PropertyNames.Width) ?? 0.0f,
                                 height: value.ReadSingleOrDefault(PropertyNames.Height) ?? 0.0f);
        }

        /// <summary>
        /// A size is a nested record with Width and Height only, and each defaults to 0 when
        /// missing.
        /// </summary>
        public static Size ReadSize(
            this IDataPipeReader reader,
            string propertyName = null)
        {
            // The record must be tagged with the Size type name for the nested read.
            var sizeReader = (reader ?? throw new ArgumentNullException(nameof(reader))).ReadNestedData(
                typeName: TypeNames.System.Size,
                propertyName: propertyName);

            // An empty Size record yields Size.Empty, the (0, 0) value.
            return new Size(width: sizeReader.ReadInt32OrDefault(PropertyNames.Width) ?? 0,
                            height: sizeReader.ReadInt32OrDefault(PropertyNames.Height) ?? 0);
        }

        /// <summary>
        /// The caller's Size is returned only if the Size record is entirely absent.
        /// </summary>
        public static Size ReadSizeOrDefault(
            this IDataPipeReader reader,
            string propertyName,
            Size defaultValue = default)
        {
            // ReadNestedDataOrNull gives null when no Size record exists under this property.
            var value = (reader ?? throw new ArgumentNullException(nameof(reader))).ReadNestedDataOrNull(
                typeName: TypeNames.System.Size,
                propertyName: propertyName);

            // If the record exists, missing dimensions become 0, even when defaultValue is
            // non-zero.
            return value == null
                ? defaultValue
                : new Size(width: value.ReadInt32OrDefault(PropertyNames.Width) ?? 0,
                           height: value.ReadInt32OrDefault(PropertyNames.Height) ?? 0);
        }

        /// <summary>
        /// Single-precision size. Width and Height are read as singles and default to 0.0f.
        /// </summary>
        public static SizeF ReadSizeF(
            this IDataPipeReader reader,
            string propertyName = null)
        {
            // The nested record is tagged with the SizeF type name.
            var sizeReader = (reader ?? throw new ArgumentNullException(nameof(reader))).ReadNestedData(
                typeName: TypeNames.System.SizeF,
                propertyName: propertyName);

            // Missing dimensions fall back to 0.0f independently.
            return new SizeF(width: sizeReader.ReadSingleOrDefault(PropertyNames.Width) ?? 0.0f,
                             height: sizeReader.ReadSingleOrDefault(PropertyNames.Height) ?? 0.0f);
        }

        /// <summary>
        /// Returns defaultValue only when the SizeF record is absent as a whole.
        /// </summary>
        public static SizeF ReadSizeFOrDefault(
            this IDataPipeReader reader,
            string propertyName,
            SizeF defaultValue = default)
        {
            // A null nested reader is the only signal used to choose defaultValue.
            var value = (reader ?? throw new ArgumentNullException(nameof(reader))).ReadNestedDataOrNull(
                typeName: TypeNames.System.SizeF,
                propertyName: propertyName);

            // When present, each missing dimension becomes 0.0f rather than the default's
            // dimension.
            return value == null
                ? defaultValue
                : new SizeF(width: value.ReadSingleOrDefault(PropertyNames.Width) ?? 0.0f,
                            height: value.ReadSingleOrDefault(PropertyNames.Height) ?? 0.0f);
        }

        /// <summary>
        /// Nullable wrapper over ReadColor that never returns null. Exceptions pass through
        /// unchanged.
        /// </summary>
        public static Color? ReadAsColor(
            this IDataPipeReader reader,
            string propertyName = null)
        {
            try
            {
                return reader.ReadColor(propertyName: propertyName);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// A null default becomes Color.Empty before delegating, so absence reads as Color.Empty
        /// rather than null.
        /// </summary>
        public static Color? ReadAsColorOrDefault(
            this IDataPipeReader reader,
            string propertyName,
            Color? defaultValue = default)
        {
            try
            {
                return reader.ReadColorOrDefault(
                    propertyName: propertyName,
                    defaultValue: defaultValue ?? default);
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Nullable wrapper over ReadPoint. The result is always a value.
        /// </summary>
        public static Point? ReadAsPoint(
            this IDataPipeReader reader,
            string propertyName = null)
        {
            try
            {
                return reader.ReadPoint(propertyName: propertyName);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// A null default becomes Point.Empty (0, 0). The caller therefore gets a Point even when
        /// the record is missing.
        /// </summary>
        public static Point? ReadAsPointOrDefault(
            this IDataPipeReader reader,
            string propertyName,
            Point? defaultValue = default)
        {
            try
            {
                return reader.ReadPointOrDefault(propertyName: propertyName, defaultValue: defaultValue ?? default);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Nullable wrapper over ReadPointF. It never yields null.
        /// </summary>
        public static PointF? ReadAsPointF(
            this IDataPipeReader reader,
            string propertyName = null)
        {
            try
            {
                return reader.ReadPointF(propertyName: propertyName);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// A null default becomes PointF.Empty before delegating to ReadPointFOrDefault.
        /// </summary>
        public static PointF? ReadAsPointFOrDefault(
            this IDataPipeReader reader,
            string propertyName,
            PointF? defaultValue = default)
        {
            try
            {
                return reader.ReadPointFOrDefault(propertyName: propertyName, defaultValue: defaultValue ?? default);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Nullable wrapper over ReadRectangle. It never yields null.
        /// </summary>
        public static Rectangle? ReadAsRectangle(
            this IDataPipeReader reader,
            string propertyName = null)
        {
            try
            {
                return reader.ReadRectangle(propertyName: propertyName);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// A null default collapses to Rectangle.Empty, so the result is never null.
        /// </summary>
        public static Rectangle? ReadAsRectangleOrDefault(
            this IDataPipeReader reader,
            string propertyName,
            Rectangle? defaultValue = default)
        {
            try
            {
                return reader.ReadRectangleOrDefault(
                    propertyName: propertyName,
                    defaultValue: defaultValue ?? default);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Nullable wrapper over ReadRectangleF. It never yields null.
        /// </summary>
        public static RectangleF? ReadAsRectangleF(
            this IDataPipeReader reader,
            string propertyName = null)
        {
            try
            {
                return reader.ReadRectangleF(propertyName: propertyName);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// A null default collapses to RectangleF.Empty before delegating.
        /// </summary>
        public static RectangleF? ReadAsRectangleFOrDefault(
            this IDataPipeReader reader,
            string propertyName,
            RectangleF? defaultValue = default)
        {
            try
            {
                return reader.ReadRectangleFOrDefault(
                    propertyName: propertyName,
                    defaultValue: defaultValue ?? default);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Nullable wrapper over ReadSize. It never yields null.
        /// </summary>
        public static Size? ReadAsSize(
            this IDataPipeReader reader,
            string propertyName = null)
        {
            try
            {
                return reader.ReadSize(propertyName: propertyName);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// A null default becomes Size.Empty, so a missing Size reads as (0, 0).
        /// </summary>
        public static Size? ReadAsSizeOrDefault(
            this IDataPipeReader reader,
            string propertyName,
            Size? defaultValue = default)
        {
            try
            {
                return reader.ReadSizeOrDefault(propertyName: propertyName, defaultValue: defaultValue ?? default);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Nullable wrapper over ReadSizeF. It never yields null.
        /// </summary>
        public static SizeF? ReadAsSizeF(
            this IDataPipeReader reader,
            string propertyName = null)
        {
            try
            {
                return reader.ReadSizeF(propertyName: propertyName);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// A null default becomes SizeF.Empty before delegating.
        /// </summary>
        public static SizeF? ReadAsSizeFOrDefault(
            this IDataPipeReader reader,
            string propertyName,
            SizeF? defaultValue = default)
        {
            try
            {
                return reader.ReadSizeFOrDefault(propertyName: propertyName, defaultValue: defaultValue ?? default);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// A session id is a nested record holding one string under the SessionId property name.
        /// </summary>
        public static SessionId ReadSessionId(
            this IDataPipeReader reader,
            string propertyName = null)
        {
            var sessionIdReader = (reader ?? throw new ArgumentNullException(nameof(reader))).ReadNestedData(
                typeName: TypeNames.Microsoft.DesignTools.DesignerHost.SessionId,
                propertyName: propertyName);

            // Unlike the geometry readers, the field is read strictly with ReadString, so the
            // reader decides what happens when the string is missing.
            return new SessionId(sessionId: sessionIdReader.ReadString(PropertyNames.SessionId));
        }

        /// <summary>
        /// Returns null in two cases: when the record is absent, and when its string reads as null.
        /// </summary>
        public static SessionId? ReadSessionIdOrNull(
            this IDataPipeReader reader,
            string propertyName)
        {
            var value = (reader ?? throw new ArgumentNullException(nameof(reader))).ReadNestedDataOrNull(
                typeName: TypeNames.Microsoft.DesignTools.DesignerHost.SessionId,
                propertyName: propertyName);

            // The null-conditional call skips the string read when the nested record is absent and
            // leaves sessionId null.
            var sessionId = value?.ReadString(PropertyNames.SessionId);

            // A null string is treated like a missing record, so no SessionId is built around a
            // null value.
            return sessionId == null
                ? null
                : new SessionId(sessionId: sessionId);
        }

        /// <summary>
        /// An object id is a nested record with a single Int32 under the ObjectId property name.
        /// </summary>
        public static ObjectId ReadObjectId(
            this IDataPipeReader reader,
            string propertyName = null)
        {
            var objectIdReader = (reader ?? throw new ArgumentNullException(nameof(reader))).ReadNestedData(
                typeName: TypeNames.Microsoft.DesignTools.DesignerHost.ObjectId,
                propertyName: propertyName);

            // The integer is read strictly, with no fallback to 0.
            return new ObjectId(objectId: objectIdReader.ReadInt32(PropertyNames.ObjectId));
        }

        /// <summary>
        /// Yields null only when the nested ObjectId record is absent.
        /// </summary>
        public static ObjectId? ReadObjectIdOrNull(
            this IDataPipeReader reader,
            string propertyName)
        {
            var value = (reader ?? throw new ArgumentNullException(nameof(reader))).ReadNestedDataOrNull(
                typeName: TypeNames.Microsoft.DesignTools.DesignerHost.ObjectId,
                propertyName: propertyName);

            // The null-conditional operator lifts the int to int?, which is null exactly when the
            // nested record was missing.
            var objectId = value?.ReadInt32(PropertyNames.ObjectId);

            // objectId.Value is safe here because the null case has already been filtered out.
            return objectId == null
                ? null
                : new ObjectId(objectId: objectId.Value);
        }

        /// <summary>
        /// A type identity is a nested record holding an assembly name and a full type name, both
        /// read as strings.
        /// </summary>
        public static Microsoft.DotNet.DesignTools.Protocol.Types.TypeIdentity ReadTypeIdentity(
            this IDataPipeReader reader,
            string propertyName = null)
        {
            var typeIdentityReader = (reader ?? throw new ArgumentNullException(nameof(reader))).ReadNestedData(
                typeName: TypeNames.Microsoft.DesignTools.Protocol.TypeIdentity,
                propertyName: propertyName);

            // Both strings are read strictly. Whether either may be null is left to ReadString and
            // the TypeIdentity constructor.
            return new Microsoft.DotNet.DesignTools.Protocol.Types.TypeIdentity(
                assemblyName: typeIdentityReader.ReadString(PropertyNames.AssemblyName),
                fullName: typeIdentityReader.ReadString(PropertyNames.FullName));
        }

        /// <summary>
        /// Despite the OrNull name, the result is null only when the nested record is absent. Null
        /// strings inside a present record are still passed to the constructor.
        /// </summary>
        public static Microsoft.DotNet.DesignTools.Protocol.Types.TypeIdentity ReadTypeIdentityOrNull(
            this IDataPipeReader reader,
            string propertyName)
        {
            // ReadNestedDataOrNull supplies the absence check through its null result.
            var value = (reader ?? throw new ArgumentNullException(nameof(reader))).ReadNestedDataOrNull(
                typeName: TypeNames.Microsoft.DesignTools.Protocol.TypeIdentity,
                propertyName: propertyName);

            // Only a missing record yields null. A present record always produces a TypeIdentity
            // instance.
            return value == null
                ? null
                : new Microsoft.DotNet.DesignTools.Protocol.Types.TypeIdentity(
                    assemblyName: value.ReadString(PropertyNames.AssemblyName),
                    fullName: value.ReadString(PropertyNames.FullName));
        }

        /// <summary>
        /// Reads a self-describing protocol object, then materialises it with ToInstance into
        /// whatever runtime object it represents.
        /// </summary>
        public static object ReadObject(
            this IDataPipeReader reader,
            string propertyName = null)
        {
            // The null check runs before any reading, so a null reader fails with
            // ArgumentNullException naming the reader.
            return (reader ?? throw new ArgumentNullException(nameof(reader))).ReadDataPipeObject(propertyName: propertyName).ToInstance();
        }

        /// <summary>
        /// The null-conditional call skips ToInstance when the object is absent and returns null.
        /// </summary>
        public static object ReadObjectOrNull(
            this IDataPipeReader reader,
            string propertyName)
        {
            return (reader ?? throw new ArgumentNullException(nameof(reader))).ReadDataPipeObjectOrNull(propertyName: propertyName)?.ToInstance();
        }

        /// <summary>
        /// Builds on ReadObject and accepts the result only if it implements IComponent. Any other
        /// object, or null, makes the method throw.
        /// </summary>
        public static IComponent ReadComponent(
            this IDataPipeReader reader,
            string propertyName = null)
        {
            // The pattern match fails for a null instance too, so a materialised null also reaches
            // the throw branch.
            return (reader ?? throw new ArgumentNullException(nameof(reader))).ReadObject(propertyName: propertyName) is IComponent component
                ? component
                : throw new ArgumentNullException("Data does not represent an IComponent!");
        }

        /// <summary>
        /// Unlike the strict overload, a null reader returns null here instead of throwing, because
        /// of the reader?. call.
        /// </summary>
        public static IComponent ReadComponentOrNull(
            this IDataPipeReader reader,
            string propertyName)
        {
            // A missing property, a null reader and an object that is not an IComponent all give
            // null.
            return reader?.ReadObjectOrNull(propertyName: propertyName) is IComponent component
                ? component
                : null;
        }

        /// <summary>
        /// Same shape as ReadComponent, but it requires a System.Attribute instance.
        /// </summary>
        public static System.Attribute ReadAttribute(
            this IDataPipeReader reader,
            string propertyName = null)
        {
            // A null instance, or any non-Attribute object, reaches the throw branch.
            return (reader ?? throw new ArgumentNullException(nameof(reader))).ReadObject(propertyName: propertyName) is System.Attribute attribute
                ? attribute
                : throw new ArgumentNullException("Data does not represent an System.Attribute!");
        }

        /// <summary>
        /// A null reader, a missing property and a non-Attribute object all return defaultValue,
        /// which may itself be null.
        /// </summary>
        public static System.Attribute ReadAttributeOrDefault(
            this IDataPipeReader reader,
            string propertyName,
            System.Attribute defaultValue)
        {
            return reader?.ReadObjectOrNull(propertyName: propertyName) is System.Attribute attribute
                ? attribute
                : defaultValue;
        }

        /// <summary>
        /// Same shape as ReadComponent, but for the protocol Value type.
        /// </summary>
        public static Microsoft.DotNet.DesignTools.Protocol.Values.Value ReadValue(
            this IDataPipeReader reader,
            string propertyName = null)
        {
            // A null instance, or any object that is not a Value, reaches the throw branch.
            return (reader ?? throw new ArgumentNullException(nameof(reader))).ReadObject(propertyName: propertyName) is Microsoft.DotNet.DesignTools.Protocol.Values.Value value
                ? value
                : throw new ArgumentNullException("Data does not represent a Value!");
        }

        /// <summary>
        /// Falls back to defaultValue for a null reader, an absent property or a non-Value object.
        /// </summary>
        public static Microsoft.DotNet.DesignTools.Protocol.Values.Value ReadValueOrDefault(
            this IDataPipeReader reader,
            string propertyName,
            Microsoft.DotNet.DesignTools.Protocol.Values.Value defaultValue)
        {
            return reader?.ReadObjectOrNull(propertyName: propertyName) is Microsoft.DotNet.DesignTools.Protocol.Values.Value value
                ? value
                : defaultValue;
        }

        /// <summary>
        /// Typed read for protocol classes. The type name that the nested record must carry comes
        /// from T through DataPipeUtilities.GetDataPipeTypeName, and ToDataPipeObject converts the
        /// nested reader into a T.
        /// </summary>
        public static T ReadDataPipeObject<T>(
            this IDataPipeReader reader,
            string propertyName = null)
            where T : class, IDataPipeObject, new()
        {
            // The nested reader is converted immediately, so the returned object does not hold on
            // to a live reader.
            return (reader ?? throw new ArgumentNullException(nameof(reader))).ReadNestedData(
                typeName: DataPipeUtilities.GetDataPipeTypeName<T>(),
                propertyName: propertyName).ToDataPipeObject<T>();
        }

        /// <summary>
        /// Returns null when the nested record is absent, and otherwise behaves like
        /// ReadDataPipeObject.
        /// </summary>
        public static T ReadDataPipeObjectOrNull<T>(
            this IDataPipeReader reader,
            string propertyName)
            where T : class, IDataPipeObject, new()
        {
            // The null-conditional call skips the conversion when no nested record exists under
            // the property.
            return (reader ?? throw new ArgumentNullException(nameof(reader))).ReadNestedDataOrNull(
                typeName: DataPipeUtilities.GetDataPipeTypeName<T>(),
                propertyName: propertyName)?.ToDataPipeObject<T>();
        }

        /// <summary>
        /// Reads a list of nested records that share T's type name and converts each one to T,
        /// keeping the order in which the reader returns them.
        /// </summary>
        public static T[] ReadDataPipeObjectArray<T>(
            this IDataPipeReader reader,
            string propertyName = null)
            where T : class, IDataPipeObject, new()
        {
            // ToArray forces the lazy Select to run before returning, so every nested reader is
            // consumed inside this call. An empty list gives an empty array.
            return (reader ?? throw new ArgumentNullException(nameof(reader))).ReadNestedDataArray(
                typeName: DataPipeUtilities.GetDataPipeTypeName<T>(),
                propertyName: propertyName).Select(nestedReader => nestedReader.ToDataPipeObject<T>()).ToArray();
        }

        /// <summary>
        /// Distinguishes an absent array, which gives null, from an empty one, which gives a
        /// zero-length array.
        /// </summary>
        public static T[] ReadDataPipeObjectArrayOrNull<T>(
            this IDataPipeReader reader,
            string propertyName)
            where T : class, IDataPipeObject, new()
        {
            // The null-conditional call applies before Select, so a missing array short-circuits
            // to null without enumerating anything.
            return (reader ?? throw new ArgumentNullException(nameof(reader))).ReadNestedDataArrayOrNull(
                typeName: DataPipeUtilities.GetDataPipeTypeName<T>(),
                propertyName: propertyName)?.Select(nestedReader => nestedReader.ToDataPipeObject<T>()).ToArray();
        }
    }
}

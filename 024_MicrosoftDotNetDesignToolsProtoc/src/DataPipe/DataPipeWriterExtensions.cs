/*
 * Extension methods that turn protocol identifiers, drawing structs, attributes, values and object
 * graphs into calls on an IDataPipeWriter. Most types get three entry points. An unnamed Write
 * emits the value, a named Write emits the property name with WriteProperty and then delegates to
 * the unnamed one, and a WriteIfNot* variant omits the property when the value equals a default.
 * Nullable structs are preceded by a WriteNull flag so a reader knows whether fields follow. Data
 * pipe objects are written by session object id, with their properties inlined only when the
 * session gives them ObjectId.Null.
 */
using Microsoft.DotNet.DesignTools.Protocol.Types;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;

namespace Microsoft.DotNet.DesignTools.Protocol.DataPipe
{
    public static class DataPipeWriterExtensions
    {
        /// <summary>
        /// Writes the property only when value is false; a true value leaves nothing in the stream
        /// for this name.
        /// </summary>
        public static void WriteIfNotTrue(this IDataPipeWriter writer, string propertyName, bool value)
        {
            if (!value)
            {
                writer.Write(propertyName, value);
            }
        }

        /// <summary>
        /// Mirror of WriteIfNotTrue: only true is written, and false produces no property.
        /// </summary>
        public static void WriteIfNotFalse(this IDataPipeWriter writer, string propertyName, bool value)
        {
            if (value)
            {
                writer.Write(propertyName, value);
            }
        }

        /// <summary>
        /// The native-sized integer is widened to long, so the same 64-bit overload is used
        /// whatever the process pointer size is.
        /// </summary>
        public static void Write(this IDataPipeWriter writer, nint value)
        {
            writer.Write((long)value);
        }

        public static void Write(this IDataPipeWriter writer, string propertyName, nint value)
        {
            writer.Write(propertyName, (long)value);
        }

        /// <summary>
        /// The default defaultValue is 0, so a zero value is skipped and any other value goes
        /// through the named nint overload above.
        /// </summary>
        public static void WriteIfNotDefault(this IDataPipeWriter writer, string propertyName, nint value, nint defaultValue = default)
        {
            if (value != defaultValue)
            {
                writer.Write(propertyName, value);
            }
        }

        /// <summary>
        /// The unsigned native integer is widened to ulong, mirroring the nint overload.
        /// </summary>
        public static void Write(this IDataPipeWriter writer, nuint value)
        {
            writer.Write((ulong)value);
        }

        public static void Write(this IDataPipeWriter writer, string propertyName, nuint value)
        {
            writer.Write(propertyName, (ulong)value);
        }

        public static void WriteIfNotDefault(this IDataPipeWriter writer, string propertyName, nuint value, nuint defaultValue = default)
        {
            if (value != defaultValue)
            {
                writer.Write(propertyName, value);
            }
        }

        /// <summary>
        /// The lifted conversion keeps null as null, so the writer's nullable long overload decides
        /// how a missing value is encoded.
        /// </summary>
        public static void Write(this IDataPipeWriter writer, nint? value)
        {
            writer.Write((long?)value);
        }

        public static void Write(this IDataPipeWriter writer, string propertyName, nint? value)
        {
            writer.Write(propertyName, (long?)value);
        }

        /// <summary>
        /// With the default defaultValue of null, every non-null value is written, including zero.
        /// For example, value 0 gives 0 != null, so the property is emitted.
        /// </summary>
        public static void WriteIfNotDefault(this IDataPipeWriter writer, string propertyName, nint? value, nint? defaultValue = default)
        {
            if (value != defaultValue)
            {
                writer.Write(propertyName, value);
            }
        }

        public static void Write(this IDataPipeWriter writer, nuint? value)
        {
            writer.Write((ulong?)value);
        }

        public static void Write(this IDataPipeWriter writer, string propertyName, nuint? value)
        {
            writer.Write(propertyName, (ulong?)value);
        }

        public static void WriteIfNotDefault(this IDataPipeWriter writer, string propertyName, nuint? value, nuint? defaultValue = default)
        {
            if (value != defaultValue)
            {
                writer.Write(propertyName, value);
            }
        }

        /// <summary>
        /// A Color is reduced to its 32-bit ARGB value, so names are not carried. Color.Red and
        /// Color.FromArgb(255, 0, 0) write the same int.
        /// </summary>
        public static void Write(this IDataPipeWriter writer, Color value)
        {
            writer.Write((int)value.ToArgb());
        }

        public static void Write(this IDataPipeWriter writer, string propertyName, Color value)
        {
            writer.Write(propertyName, (int)value.ToArgb());
        }

        /// <summary>
        /// Color equality compares more than ARGB (named and known-color state too), so a value can
        /// be written even when its ARGB equals the default's. The default Color.Empty is skipped.
        /// </summary>
        public static void WriteIfNotDefault(this IDataPipeWriter writer, string propertyName, Color value, Color defaultValue = default)
        {
            if (value != defaultValue)
            {
                writer.Write(propertyName, value);
            }
        }

        /// <summary>
        /// Writes the X then Y sub-properties without a surrounding name, and a reader must expect
        /// them in this order. The named overload below supplies the enclosing property name.
        /// </summary>
        public static void Write(this IDataPipeWriter writer, Point value)
        {
            writer.WriteProperty("X", value.X);
            writer.WriteProperty("Y", value.Y);
        }

        /// <summary>
        /// The property name goes first so the X and Y sub-properties written next belong to it.
        /// </summary>
        public static void Write(this IDataPipeWriter writer, string propertyName, Point value)
        {
            writer.WriteProperty(propertyName);
            writer.Write(value);
        }

        /// <summary>
        /// default(Point) is (0, 0), so a point at the origin is omitted unless another default is
        /// passed.
        /// </summary>
        public static void WriteIfNotDefault(this IDataPipeWriter writer, string propertyName, Point value, Point defaultValue = default)
        {
            if (value != defaultValue)
            {
                writer.Write(propertyName, value);
            }
        }

        /// <summary>
        /// Same field layout as Point (X then Y), written with the float overloads of
        /// WriteProperty.
        /// </summary>
        public static void Write(this IDataPipeWriter writer, PointF value)
        {
            writer.WriteProperty("X", value.X);
            writer.WriteProperty("Y", value.Y);
        }

        public static void Write(this IDataPipeWriter writer, string propertyName, PointF value)
        {
            writer.WriteProperty(propertyName);
            writer.Write(value);
        }

        /// <summary>
        /// default(PointF) is (0, 0). Equality is exact float comparison, so 0.0001f differs from 0
        /// and is written.
        /// </summary>
        public static void WriteIfNotDefault(this IDataPipeWriter writer, string propertyName, PointF value, PointF defaultValue = default)
        {
            if (value != defaultValue)
            {
                writer.Write(propertyName, value);
            }
        }

        /// <summary>
        /// Fields are written in the order X, Y, Width, Height, which a reader must follow.
        /// </summary>
        public static void Write(this IDataPipeWriter writer, Rectangle value)
        {
            writer.WriteProperty("X", value.X);
            writer.WriteProperty("Y", value.Y);
            writer.WriteProperty("Width", value.Width);
            writer.WriteProperty("Height", value.Height);
        }

        public static void Write(this IDataPipeWriter writer, string propertyName, Rectangle value)
        {
            writer.WriteProperty(propertyName);
            writer.Write(value);
        }

        /// <summary>
        /// default(Rectangle) has all four fields zero, so an empty rectangle is skipped. A
        /// rectangle at (0, 0) with a size of 10 by 10 is written.
        /// </summary>
        public static void WriteIfNotDefault(this IDataPipeWriter writer, string propertyName, Rectangle value, Rectangle defaultValue = default)
        {
            if (value != defaultValue)
            {
                writer.Write(propertyName, value);
            }
        }

        /// <summary>
        /// Same four-field order as Rectangle, using float values.
        /// </summary>
        public static void Write(this IDataPipeWriter writer, RectangleF value)
        {
            writer.WriteProperty("X", value.X);
            writer.WriteProperty("Y", value.Y);
            writer.WriteProperty("Width", value.Width);
            writer.WriteProperty("Height", value.Height);
        }

        public static void Write(this IDataPipeWriter writer, string propertyName, RectangleF value)
        {
            writer.WriteProperty(propertyName);
            writer.Write(value);
        }

        public static void WriteIfNotDefault(this IDataPipeWriter writer, string propertyName, RectangleF value, RectangleF defaultValue = default)
        {
            if (value != defaultValue)
            {
                writer.Write(propertyName, value);
            }
        }

        /// <summary>
        /// Only Width then Height; a Size has no position fields.
        /// </summary>
        public static void Write(this IDataPipeWriter writer, Size value)
        {
            writer.WriteProperty("Width", value.Width);
            writer.WriteProperty("Height", value.Height);
        }

        public static void Write(this IDataPipeWriter writer, string propertyName, Size value)
        {
            writer.WriteProperty(propertyName);
            writer.Write(value);
        }

        /// <summary>
        /// default(Size) is 0 by 0, so an empty size is omitted.
        /// </summary>
        public static void WriteIfNotDefault(this IDataPipeWriter writer, string propertyName, Size value, Size defaultValue = default)
        {
            if (value != defaultValue)
            {
                writer.Write(propertyName, value);
            }
        }

        public static void Write(this IDataPipeWriter writer, SizeF value)
        {
            writer.WriteProperty("Width", value.Width);
            writer.WriteProperty("Height", value.Height);
        }

        public static void Write(this IDataPipeWriter writer, string propertyName, SizeF value)
        {
            writer.WriteProperty(propertyName);
            writer.Write(value);
        }

        public static void WriteIfNotDefault(this IDataPipeWriter writer, string propertyName, SizeF value, SizeF defaultValue = default)
        {
            if (value != defaultValue)
            {
                writer.Write(propertyName, value);
            }
        }

        /// <summary>
        /// A null Color? becomes a null int?, otherwise its ARGB value. The nullable int overload
        /// on the writer handles both cases.
        /// </summary>
        public static void Write(this IDataPipeWriter writer, Color? value)
        {
            writer.Write((int?)value?.ToArgb());
        }

        public static void Write(this IDataPipeWriter writer, string propertyName, Color? value)
        {
            writer.Write(propertyName, (int?)value?.ToArgb());
        }

        /// <summary>
        /// The default defaultValue is null, so even Color.Empty is written because it is a
        /// non-null value.
        /// </summary>
        public static void WriteIfNotDefault(this IDataPipeWriter writer, string propertyName, Color? value, Color? defaultValue = default)
        {
            if (value != defaultValue)
            {
                writer.Write(propertyName, value);
            }
        }

        /// <summary>
        /// The WriteNull(false) flag precedes the fields so a reader knows X and Y follow. For
        /// null, only WriteNull(true) is written and no fields. For example, (3, 4) writes false,
        /// X=3, Y=4, while null writes true.
        /// </summary>
        public static void Write(this IDataPipeWriter writer, Point? value)
        {
            if (value is Point point)
            {
                writer.WriteNull(false);
                writer.Write(point);
            }
            else
            {
                writer.WriteNull(true);
            }
        }

        public static void Write(this IDataPipeWriter writer, string propertyName, Point? value)
        {
            writer.WriteProperty(propertyName);
            writer.Write(value);
        }

        /// <summary>
        /// Nullable comparison against a null default means a present (0, 0) is still written,
        /// because (0, 0) != null. Only a null value is skipped.
        /// </summary>
        public static void WriteIfNotDefault(this IDataPipeWriter writer, string propertyName, Point? value, Point? defaultValue = default)
        {
            if (value != defaultValue)
            {
                writer.Write(propertyName, value);
            }
        }

        /// <summary>
        /// Same flag-then-fields layout as the Point? overload.
        /// </summary>
        public static void Write(this IDataPipeWriter writer, PointF? value)
        {
            if (value is PointF point)
            {
                writer.WriteNull(false);
                writer.Write(point);
            }
            else
            {
                writer.WriteNull(true);
            }
        }

        public static void Write(this IDataPipeWriter writer, string propertyName, PointF? value)
        {
            writer.WriteProperty(propertyName);
            writer.Write(value);
        }

        public static void WriteIfNotDefault(this IDataPipeWriter writer, string propertyName, PointF? value, PointF? defaultValue = default)
        {
            if (value != defaultValue)
            {
                writer.Write(propertyName, value);
            }
        }

        /// <summary>
        /// WriteNull(false) followed by X, Y, Width and Height, or only WriteNull(true) for null.
        /// </summary>
        public static void Write(this IDataPipeWriter writer, Rectangle? value)
        {
            if (value is Rectangle rectangle)
            {
                writer.WriteNull(false);
                writer.Write(rectangle);
            }
            else
            {
                writer.WriteNull(true);
            }
        }

        public static void Write(this IDataPipeWriter writer, string propertyName, Rectangle? value)
        {
            writer.WriteProperty(propertyName);
            writer.Write(value);
        }

        public static void WriteIfNotDefault(this IDataPipeWriter writer, string propertyName, Rectangle? value, Rectangle? defaultValue = default)
        {
            if (value != defaultValue)
            {
                writer.Write(propertyName, value);
            }
        }

        /// <summary>
        /// Same flag-then-fields layout as Rectangle?, with float fields.
        /// </summary>
        public static void Write(this IDataPipeWriter writer, RectangleF? value)
        {
            if (value is RectangleF rectangle)
            {
                writer.WriteNull(false);
                writer.Write(rectangle);
            }
            else
            {
                writer.WriteNull(true);
            }
        }

        public static void Write(this IDataPipeWriter writer, string propertyName, RectangleF? value)
        {
            writer.WriteProperty(propertyName);
            writer.Write(value);
        }

        public static void WriteIfNotDefault(this IDataPipeWriter writer, string propertyName, RectangleF? value, RectangleF? defaultValue = default)
        {
            if (value != defaultValue)
            {
                writer.Write(propertyName, value);
            }
        }

        /// <summary>
        /// WriteNull(false) followed by Width and Height, or only WriteNull(true) for null.
        /// </summary>
        public static void Write(this IDataPipeWriter writer, Size? value)
        {
            if (value is Size size)
            {
                writer.WriteNull(false);
                writer.Write(size);
            }
            else
            {
                writer.WriteNull(true);
            }
        }

        public static void Write(this IDataPipeWriter writer, string propertyName, Size? value)
        {
            writer.WriteProperty(propertyName);
            writer.Write(value);
        }

        public static void WriteIfNotDefault(this IDataPipeWriter writer, string propertyName, Size? value, Size? defaultValue = default)
        {
            if (value != defaultValue)
            {
                writer.Write(propertyName, value);
            }
        }

        /// <summary>
        /// Same flag-then-fields layout as Size?, with float fields.
        /// </summary>
        public static void Write(this IDataPipeWriter writer, SizeF? value)
        {
            if (value is SizeF size)
            {
                writer.WriteNull(false);
                writer.Write(size);
            }
            else
            {
                writer.WriteNull(true);
            }
        }

        public static void Write(this IDataPipeWriter writer, string propertyName, SizeF? value)
        {
            writer.WriteProperty(propertyName);
            writer.Write(value);
        }

        public static void WriteIfNotDefault(this IDataPipeWriter writer, string propertyName, SizeF? value, SizeF? defaultValue = default)
        {
            if (value != defaultValue)
            {
                writer.Write(propertyName, value);
            }
        }

        /// <summary>
        /// A SessionId travels as its Id value, using whichever writer overload matches the Id
        /// type.
        /// </summary>
        public static void Write(this IDataPipeWriter writer, SessionId value)
        {
            writer.Write(value.Id);
        }

        /// <summary>
        /// Unlike the drawing structs, the name and Id go through the writer's own named overload
        /// rather than through WriteProperty.
        /// </summary>
        public static void Write(this IDataPipeWriter writer, string propertyName, SessionId value)
        {
            writer.Write(propertyName, value.Id);
        }

        /// <summary>
        /// SessionId.Zero counts as absent, so only sessions other than Zero produce the property.
        /// </summary>
        public static void WriteIfNotNull(this IDataPipeWriter writer, string propertyName, SessionId value)
        {
            if (value != SessionId.Zero)
            {
                writer.Write(propertyName, value);
            }
        }

        /// <summary>
        /// An ObjectId travels as its Id value, in the same way as SessionId.
        /// </summary>
        public static void Write(this IDataPipeWriter writer, ObjectId value)
        {
            writer.Write(value.Id);
        }

        public static void Write(this IDataPipeWriter writer, string propertyName, ObjectId value)
        {
            writer.Write(propertyName, value.Id);
        }

        /// <summary>
        /// ObjectId.Null counts as absent, so the property is emitted only for ids other than Null.
        /// </summary>
        public static void WriteIfNotNull(this IDataPipeWriter writer, string propertyName, ObjectId value)
        {
            if (value != ObjectId.Null)
            {
                writer.Write(propertyName, value);
            }
        }

        /// <summary>
        /// Only Name is put on the stream, so other members of TypeIdentity are not carried. A null
        /// TypeIdentity fails on the Name access, which WriteIfNotNull avoids.
        /// </summary>
        public static void Write(this IDataPipeWriter writer, TypeIdentity value)
        {
            writer.Write(value.Name);
        }

        public static void Write(this IDataPipeWriter writer, string propertyName, TypeIdentity value)
        {
            writer.WriteProperty(propertyName);
            writer.Write(value);
        }

        public static void WriteIfNotNull(this IDataPipeWriter writer, string propertyName, TypeIdentity value)
        {
            if (value != null)
            {
                writer.Write(propertyName, value);
            }
        }

        /// <summary>
        /// DataPipeManager.Instance serializes the object within the writer's session, passing
        /// ObjectId.Null as the id argument. Whatever it returns is then written through the
        /// matching Write overload.
        /// </summary>
        public static void WriteObject(this IDataPipeWriter writer, object? value)
        {
            writer.Write(DataPipeManager.Instance.SerializeObject(writer.Session, ObjectId.Null, value));
        }

        public static void WriteObject(this IDataPipeWriter writer, string propertyName, object? value)
        {
            writer.WriteProperty(propertyName);
            writer.WriteObject(value);
        }

        /// <summary>
        /// A null object writes nothing. WriteObject with a name would instead emit the name plus a
        /// serialized null.
        /// </summary>
        public static void WriteObjectIfNotNull(this IDataPipeWriter writer, string propertyName, object? value)
        {
            if (value != null)
            {
                writer.WriteObject(propertyName, value);
            }
        }

        /// <summary>
        /// Components are not serialized. The issue is reported to DataPipeManager with this value,
        /// then Reset is called on the writer and a null is written in the component's place.
        /// Callers therefore get a null on the stream wherever a component was passed.
        /// </summary>
        public static void Write(this IDataPipeWriter writer, IComponent? value)
        {
            DataPipeManager.Instance.ReportSerializationIssue(value, "serialization of IComponent is not supported", 358, default, default);
            writer.Reset();
            writer.WriteNull();
        }

        public static void Write(this IDataPipeWriter writer, string propertyName, IComponent? value)
        {
            writer.WriteProperty(propertyName);
            writer.Write(value);
        }

        /// <summary>
        /// Skipping null here avoids the issue report and reset that the Write overload performs
        /// for any component, null or not.
        /// </summary>
        public static void WriteIfNotNull(this IDataPipeWriter writer, string propertyName, IComponent? value)
        {
            if (value != null)
            {
                writer.Write(propertyName, value);
            }
        }

        /// <summary>
        /// DataPipeManager converts the attribute for the writer's session and the result is
        /// written. The conversion itself is not done here.
        /// </summary>
        public static void Write(this IDataPipeWriter writer, Attribute? value)
        {
            writer.Write(DataPipeManager.Instance.SerializeAttribute(writer.Session, value));
        }

        public static void Write(this IDataPipeWriter writer, string propertyName, Attribute? value)
        {
            writer.WriteProperty(propertyName);
            writer.Write(value);
        }

        /// <summary>
        /// A null value is written only when the default is non-null, so the reader can distinguish
        /// it from the default. A non-null value is compared with Attribute.Equals, which compares
        /// type and field values, so an equal attribute instance is skipped. Against a null
        /// default, any non-null value is written.
        /// </summary>
        public static void WriteIfNotDefault(this IDataPipeWriter writer, string propertyName, Attribute? value, Attribute defaultValue)
        {
            if (value is null)
            {
                if (defaultValue != null)
                {
                    writer.Write(propertyName, value);
                }
            }
            else
            {
                if (!value.Equals(defaultValue))
                {
                    writer.Write(propertyName, value);
                }
            }
        }

        /// <summary>
        /// Unlike the object and attribute overloads, DataPipeManager serializes a Value directly
        /// into this writer instead of returning a result to be written.
        /// </summary>
        public static void Write(this IDataPipeWriter writer, Values.Value? value)
        {
            DataPipeManager.Instance.Serialize(writer.Session, ObjectId.Null, value, writer);
        }

        public static void Write(this IDataPipeWriter writer, string propertyName, Values.Value? value)
        {
            writer.WriteProperty(propertyName);
            writer.Write(value);
        }

        /// <summary>
        /// Same decision rule as the Attribute overload: null is written only against a non-null
        /// default, and otherwise the value's Equals decides.
        /// </summary>
        public static void WriteIfNotDefault(this IDataPipeWriter writer, string propertyName, Values.Value? value, Values.Value defaultValue)
        {
            if (value is null)
            {
                if (defaultValue != null)
                {
                    writer.Write(propertyName, value);
                }
            }
            else
            {
                if (!value.Equals(defaultValue))
                {
                    writer.Write(propertyName, value);
                }
            }
        }

        /// <summary>
        /// A null object goes through WriteObject(null) rather than the id scheme. A non-null
        /// object is looked up in the writer's session and its id is written. When that id is
        /// ObjectId.Null, the object's own WriteProperties output follows, so a reader reads the id
        /// first and expects properties only when the id is Null.
        /// </summary>
        public static void WriteDataPipeObject<T>(this IDataPipeWriter writer, T? dataPipeObject)
            where T : class, IDataPipeObject
        {
            if (dataPipeObject is null)
            {
                writer.WriteObject((object?)null);
            }
            else
            {
                var objectId = writer.Session.GetObjectId(dataPipeObject);
                writer.Write(objectId);
                // A non-Null id lets the reader resolve the object through the session, so no
                // properties are sent.
                if (objectId == ObjectId.Null)
                {
                    writer.WriteProperties(dataPipeObject);
                }
            }
        }

        public static void WriteDataPipeObject<T>(this IDataPipeWriter writer, string propertyName, T? dataPipeObject)
            where T : class, IDataPipeObject
        {
            writer.WriteProperty(propertyName);
            writer.WriteDataPipeObject(dataPipeObject);
        }

        /// <summary>
        /// A null object writes nothing at all, not even the null that WriteDataPipeObject would
        /// emit through WriteObject.
        /// </summary>
        public static void WriteDataPipeObjectIfNotNull<T>(this IDataPipeWriter writer, T? dataPipeObject)
            where T : class, IDataPipeObject
        {
            if (dataPipeObject != null)
            {
                writer.WriteDataPipeObject(dataPipeObject);
            }
        }

        public static void WriteDataPipeObjectIfNotNull<T>(this IDataPipeWriter writer, string propertyName, T? dataPipeObject)
            where T : class, IDataPipeObject
        {
            if (dataPipeObject != null)
            {
                writer.WriteDataPipeObject(propertyName, dataPipeObject);
            }
        }

        /// <summary>
        /// Writes the ArrayElementProperty marker once and then each element in order. No count is
        /// written, so an empty sequence leaves only the marker. A T[] or List&lt;T&gt; binds to
        /// the IReadOnlyList overload instead, because that interface is the more specific
        /// parameter type.
        /// </summary>
        public static void WriteDataPipeObjectArray<T>(this IDataPipeWriter writer, IEnumerable<T> elements)
            where T : class, IDataPipeObject
        {
            writer.WriteProperty(ProtocolConstants.ArrayElementProperty);
            foreach (var element in elements)
            {
                // Null elements are written through WriteObject(null) by WriteDataPipeObject, so
                // they keep their position in the sequence.
                writer.WriteDataPipeObject(element);
            }
        }

        public static void WriteDataPipeObjectArray<T>(this IDataPipeWriter writer, string propertyName, IEnumerable<T> elements)
            where T : class, IDataPipeObject
        {
            writer.WriteProperty(propertyName);
            writer.WriteDataPipeObjectArray(elements);
        }

        /// <summary>
        /// This overload writes no ArrayElementProperty marker. A null list is written as a
        /// serialized null object, and an empty list writes nothing.
        /// </summary>
        public static void WriteDataPipeObjectArray<T>(this IDataPipeWriter writer, IReadOnlyList<T>? elements)
            where T : class, IDataPipeObject
        {
            if (elements is null)
            {
                writer.WriteObject((object?)null);
            }
            else
            {
                foreach (var element in elements)
                {
                    writer.WriteDataPipeObject(element);
                }
            }
        }

        /// <summary>
        /// The name is written before the list, so a null list still leaves the name followed by a
        /// serialized null.
        /// </summary>
        public static void WriteDataPipeObjectArray<T>(this IDataPipeWriter writer, string propertyName, IReadOnlyList<T>? elements)
            where T : class, IDataPipeObject
        {
            writer.WriteProperty(propertyName);
            writer.WriteDataPipeObjectArray(elements);
        }

        /// <summary>
        /// Null sequences are skipped entirely, so no marker and no elements are written.
        /// </summary>
        public static void WriteDataPipeObjectArrayIfNotNull<T>(this IDataPipeWriter writer, IEnumerable<T>? elements)
            where T : class, IDataPipeObject
        {
            if (elements != null)
            {
                writer.WriteDataPipeObjectArray(elements);
            }
        }

        /// <summary>
        /// Skipping a null sequence also omits the property name.
        /// </summary>
        public static void WriteDataPipeObjectArrayIfNotNull<T>(this IDataPipeWriter writer, string propertyName, IEnumerable<T>? elements)
            where T : class, IDataPipeObject
        {
            if (elements != null)
            {
                writer.WriteDataPipeObjectArray(propertyName, elements);
            }
        }

        public static void WriteDataPipeObjectArrayIfNotNull<T>(this IDataPipeWriter writer, IReadOnlyList<T>? elements)
            where T : class, IDataPipeObject
        {
            if (elements != null)
            {
                writer.WriteDataPipeObjectArray(elements);
            }
        }

        /// <summary>
        /// Skipping a null list omits the name. A present list goes through the named IReadOnlyList
        /// overload, which writes no array marker.
        /// </summary>
        public static void WriteDataPipeObjectArrayIfNotNull<T>(this IDataPipeWriter writer, string propertyName, IReadOnlyList<T>? elements)
            where T : class, IDataPipeObject
        {
            if (elements != null)
            {
                writer.WriteDataPipeObjectArray(propertyName, elements);
            }
        }
    }
}

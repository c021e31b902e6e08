/*
 * Base for notification payloads: the reader constructor fills the object through ReadProperties
 * and WriteProperties writes it. ToString prints the type name and every public property as one
 * aligned line per property, which makes payloads readable in logs.
 */
using System.Linq;
using Microsoft.DotNet.DesignTools.Protocol.DataPipe;
using System.Reflection;
using System.Text;

namespace Microsoft.DotNet.DesignTools.Protocol.Notifications;

public abstract class NotificationData
{
    protected NotificationData()
    {
    }

    protected NotificationData(IDataPipeReader reader)
    {
        ReadProperties(reader);
    }

    protected abstract void ReadProperties(IDataPipeReader reader);

    protected abstract void WriteProperties(IDataPipeWriter writer);

	public override string ToString()
	{
		var builder = new StringBuilder();

		builder.AppendLine(GetType().FullName);
		builder.Append('{');

		var properties = GetType().GetProperties();
		// With no public properties the output is the type name followed by {} on the next line.
		if (properties.Length > 0)
		{
			builder.AppendLine();
			// Names are padded to the longest one so the equals signs line up; for properties Id
			// and Title, Id gets three spaces of padding.
			int maxNameLength = properties.Max(p => p.Name.Length);
			foreach (var property in properties)
			{
				builder.Append("    ");
				builder.Append(property.Name);
				builder.Append(new string(' ', maxNameLength - property.Name.Length));
				builder.Append(" = ");
				// A null value prints as <null> instead of an empty string.
				builder.AppendLine(property.GetValue(this)?.ToString() ?? "<null>");
			}
		}
		builder.Append('}');

		return builder.ToString();
	}
}

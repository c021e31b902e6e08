// Stands in for the IDE's row of a tree grid: the node, its state and the controls it shows.
using System.Collections.Generic;
using JetBrains.Rider.Model.UIAutomation;

namespace JetBrains.IDE.UI.Extensions;

public record BeTreeGridRow(object Node, BeTreeNodeProperties Properties, List<BeControl> Controls);

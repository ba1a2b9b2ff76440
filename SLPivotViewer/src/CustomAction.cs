/*
 * Defines a callback mapping an item id to its list of custom actions.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Pivot;

namespace SLPivotViewer
{
    public delegate List<CustomAction> CustomActionDelegate(String itemId);
}

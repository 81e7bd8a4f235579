using System;
using System.Collections.Generic;

namespace UI.Flowchart.Services.Flowchart;

/// <summary>
/// Items the flowchart view draws: all of them, or those in the viewport; Added carries whether the
/// item should be drawn ahead of others.
/// </summary>
public interface IDataObjectsProvider
{
    IEnumerable<object> GetAllDataObjects();

    IEnumerable<object> GetVisibleDataObjects();

    event Action<object, bool>? DataObjectAdded;

    event Action<object>? DataObjectRemoved;
}

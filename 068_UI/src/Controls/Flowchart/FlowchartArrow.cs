/*
 * Draws a view model's path as a templated Arrow shape. It subscribes to PathRecalculated while
 * realized and unsubscribes when virtualized. Each full sync or path event replaces the arrow's
 * points.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using System.Reactive.Disposables;
using System.Windows;
using ReactiveUI;
using UI.Flowchart.ViewModels;
using UI.Shapes;

namespace UI.Controls.Flowchart;

[TemplatePart(Name = ArrowPartName, Type = typeof(Arrow))]
public sealed
class FlowchartArrow : FlowchartItem<ArrowViewModel> {
    private const string ArrowPartName = "PART_Arrow";
    
    private Arrow _arrow;

    public
    FlowchartArrow() {
        
    }
    
    private protected override
    void FindTemplateParts() {
        base.FindTemplateParts();
        _arrow = (Arrow) GetTemplateChild(ArrowPartName);
    }
    
    private protected override
    void OnRealized() {
        base.OnRealized();
        ViewModel.PathRecalculated += HandlePathRecalculated;
    }

    private protected override
    void OnVirtualized() {
        base.OnVirtualized();
        ViewModel.PathRecalculated -= HandlePathRecalculated;
    }

    private protected override
    void SyncPropertiesWithViewModel() {
        base.SyncPropertiesWithViewModel();
        Rebuild(ViewModel.Path);
    }

    private
    void HandlePathRecalculated(object? sender, IEnumerable<Vector2> e) {
        Rebuild(e);
    }
    
    private
    void Rebuild(IEnumerable<Vector2> arrowPath) {
        // Rebuild can be reached before the template part has been found, or when the template
        // lacks it, so it does nothing until the arrow exists.
        if (_arrow == null) return;

        // Distinct removes every repeated point, not only neighbours: (0,0),(5,0),(5,0),(5,5)
        // becomes three points.
        List<Vector2> path = arrowPath.Distinct().ToList();
        
        _arrow.Points = path.Select(p => p.ToWpfPoint()).ToList();
        _arrow.Update();
    }
}

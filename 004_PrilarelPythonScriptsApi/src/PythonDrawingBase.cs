/*
 * Forwards drawing lifecycle callbacks from the host to a Python object held in _pythonScript.
 * Each override runs the base behaviour first and then calls the matching snake_case Python method
 * while holding the Python GIL. A null script makes every forward a no-op through the
 * null-conditional call. OnRender wraps the host drawing context in a Python IDrawingContext
 * before passing it on, and OnDestroy releases and clears the script.
 */
using System;
using Prilarel.Scripts.Api.Bases;
using Prilarel.Scripts.Api.Interfaces;
using Prilarel.Scripts.Api.Models;
using Python.Runtime;
using Prilarel.Scripts.Api;
using Prilarel.Core;
using Prilarel.Model.Shared;

namespace Prilarel.Python.Scripts.Api;

/// <inheritdoc cref="Drawing" />
[GeneratorIgnore]
public abstract class PythonDrawingBase : Drawing
{
    protected object? _pythonScript = null;

    protected abstract object? GetPythonScript();

    public override void SetPoint(IComparable xDataValue, IComparable yDataValue, int index)
    {
        base.SetPoint(xDataValue, yDataValue, index);
        // The GIL must be held for any call into Python objects, and the using block releases it
        // even if the Python method throws.
        using (Py.GIL())
        {
            ((dynamic?)_pythonScript)?.set_point(xDataValue, yDataValue, index);
        }
    }

    protected internal override void Initialize()
    {
        base.Initialize();
        using (Py.GIL())
        {
            ((dynamic?)_pythonScript)?.initialize();
        }
    }

    public override void OnCreated()
    {
        base.OnCreated();
        using (Py.GIL())
        {
            ((dynamic?)_pythonScript)?.on_created();
        }
    }

    public override void OnRender(IDrawingContext drawingContext)
    {
        using (Py.GIL())
        {
            dynamic drawingContextModule = Py.Import("tbapi.api.interfaces.idrawing_context");
            dynamic pyDrawingContext = drawingContextModule.IDrawingContext(_existing: drawingContext);
            ((dynamic?)_pythonScript)?.on_render(pyDrawingContext);
        }
    }

    protected internal override void OnDestroy()
    {
        base.OnDestroy();
        if (_pythonScript == null)
            return;
        using (Py.GIL())
        {
            ((dynamic)_pythonScript).on_destroy();
            (_pythonScript as IDisposable)?.Dispose();
            // Clearing the field makes every later forward do nothing, and a second destroy
            // returns early before reaching Python.
            _pythonScript = null;
        }
    }

    public new BarSeries? GetBars(BarSeriesInfo barSeriesInfo) =>
        base.GetBars(barSeriesInfo);
}

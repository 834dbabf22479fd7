/*
 * Forwards host indicator lifecycle calls to a Python script object held in _pythonScript. Each
 * override runs the base Indicator step first, then takes the GIL and calls the matching
 * snake_case method through dynamic dispatch, skipping the call when the script is null. GetBars
 * and ShadeBetween are re-declared public so script code can reach them.
 */
using Microsoft.CSharp.RuntimeBinder;
using Python.Runtime;
using System;
using Prilarel.Core;
using Prilarel.Scripts.Api;
using Prilarel.Scripts.Api.Bases;
using Prilarel.Scripts.Api.Interfaces;
using Prilarel.Scripts.Api.Models;

namespace Prilarel.Python.Scripts.Api
{
    [GeneratorIgnore]
    public abstract class PythonIndicatorBase : Indicator
    {
        protected object? _pythonScript;

        protected abstract object GetPythonScript();

        protected internal override void Initialize()
        {
            base.Initialize();

            // Dynamic member lookup on a Python object needs this thread to hold the GIL, and the
            // using block releases it on exit.
            using (Py.GIL())
            {
                dynamic? scriptModel = _pythonScript;

                scriptModel?.initialize();
            }
        }

        protected void PostInit()
        {
            SetPlotsAndLevelsProperties();
        }

        protected internal override void Calculate(int index)
        {
            base.Calculate(index);

            using (Py.GIL())
            {
                dynamic? scriptModel = _pythonScript;

                scriptModel?.calculate(index);
            }
        }

        public override void OnRender(IDrawingContext drawingContext)
        {
            base.OnRender(drawingContext);

            using (Py.GIL())
            {
                dynamic drawingContextModule = Py.Import("tbapi.api.interfaces.idrawing_context");
                var drawingContextType = drawingContextModule.IDrawingContext;
                // Wraps the existing C# context through the _existing keyword argument, so drawing
                // calls made from Python reach this host context.
                var pyDrawingContext = drawingContextType(_existing: drawingContext);

                dynamic? scriptModel = _pythonScript;

                scriptModel?.on_render(pyDrawingContext);
            }
        }

        protected internal override void OnDestroy()
        {
            base.OnDestroy();

            if (_pythonScript is null)
            {
                return;
            }

            using (Py.GIL())
            {
                dynamic? scriptModel = _pythonScript;

                scriptModel.on_destroy();
                (_pythonScript as IDisposable)?.Dispose();

                // Cleared so that a repeated OnDestroy returns early instead of calling on_destroy
                // on an already disposed object.
                _pythonScript = null;
            }
        }

        public new BarSeries GetBars(BarSeriesInfo barSeriesInfo)
        {
            return base.GetBars(barSeriesInfo);
        }

        public new void ShadeBetween(PlotSeries series1, PlotSeries series2, Color? fill1, Color? fill2, float opacity = 1)
        {
            base.ShadeBetween(series1, series2, fill1, fill2, opacity);
        }
    }
}

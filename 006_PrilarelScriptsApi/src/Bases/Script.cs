using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using Prilarel.Core;
using Prilarel.Scripts.Api.Adapters;
using Prilarel.Scripts.Api.Interfaces;
using Prilarel.Scripts.Api.Interfaces.Orders;
using Prilarel.Scripts.Api.Models;

namespace Prilarel.Scripts.Api.Bases;

/// <summary>
/// Represents the base class for all scripts.
/// </summary>
public abstract class Script : IScript, IMetadata
{
    /// <summary>
    /// Stack of scripts currently inside Initialize, shared by all instances. A script constructed
    /// meanwhile takes the top entry as its parent. Access only under a lock on this list.
    /// </summary>
    protected static readonly List<Script> _initializers = [];

    /// <summary>
    /// Initializes a new instance of the <see cref="Script"/> class.
    /// </summary>
    internal Script()
    {
        // Metadata and Parameters are built from this instance during base construction, before
        // derived constructors have run.
        Metadata = new Metadata(this);
        Parameters = new Parameters(this);

        // Scripts constructed while another script initializes, such as indicators created inside
        // Initialize, become that script's children automatically.
        if (Initializer is { } parent)
        {
            Parent = parent;
        }
    }

    /// <summary>
    /// Gets or initializes the name of the script
    /// </summary>
    public string Name
    {
        get => Metadata.Name;
        init => Metadata.Name = value;
    }

    /// <summary>
    /// Gets or initializes the short name of the script.
    /// </summary>
    public string ShortName
    {
        get => Metadata.ShortName;
        init => Metadata.ShortName = value;
    }

    /// <summary>
    /// Gets or initializes the description of the script.
    /// </summary>
    public string Description
    {
        get => Metadata.Description;
        init => Metadata.Description = value;
    }

    /// <inheritdoc/>
    public Metadata Metadata { get; }

    /// <inheritdoc/>
    public Parameters Parameters { get; }

    /// <summary>
    /// Gets the alternative product codes of the script.
    /// </summary>
    public virtual string[] ProductCodeAliases { get; } = Array.Empty<string>();

    internal List<Script> Children = new();
    internal List<PropertyInfo> InputSeries = [];
    internal Exception? Exception { get; set; }

    [MemberNotNullWhen(true, nameof(Exception))]
    internal bool HasErrored => Exception != null;

    /// <summary>
    /// Gets a value indicating whether the script is initialized.
    /// </summary>
    public bool IsInitialized { get; protected internal set; }

    /// <summary>
    /// Gets or sets the dispatcher for the UI thread.
    /// </summary>
    [GeneratorIgnore]
    public IDispatcher UiDispatcher { get; set; }

    /// <summary>
    /// Gets or sets the adapter base for the script.
    /// </summary>
    internal IScriptBaseAdapter ScriptBase { get; set; }

    /// <summary>
    /// Gets the alert interface from the script base, if available
    /// </summary>
    protected IAlertAdapter Alert => ScriptBase as IAlertAdapter;

    private Script _parent;

    internal Script Parent
    {
        get => _parent;
        private set
        {
            // Assigning the same parent again does nothing, so the script is never added twice to
            // Children.
            if (_parent == value) return;

            // Detach from the old parent first so one script is never listed under two parents.
            _parent?.Children.Remove(this);

            _parent = value;
            _parent.Children.Add(this);

            // Indicators owned by a strategy are hidden on the chart by default.
            if (_parent is Strategy && this is Indicator indicator)
            {
                indicator.ShowOnChart = false;
            }
        }
    }

    /// <summary>
    /// True for ISeries&lt;double&gt; or any type implementing it, found by recursing through the
    /// interface list. ISeries of any other element type gives false.
    /// </summary>
    internal static bool IsInputSeries(Type type)
    {
        return type.IsGenericType && type.GetGenericTypeDefinition() == typeof(ISeries<>)
            ? type.GetGenericArguments()[0] == typeof(double)
            : type.GetInterfaces().Any(IsInputSeries);
    }

    /// <summary>
    /// The innermost script currently initializing, or null when none is.
    /// </summary>
    internal static Script Initializer
    {
        get
        {
            lock (_initializers)
            {
                return _initializers.LastOrDefault();
            }
        }
    }

    /// <summary>
    /// Gets the parameters for the strategy.
    /// </summary>
    /// <returns>The parameters for the strategy.</returns>
    [GeneratorIgnore]
    public Parameters GetParameters()
    {
        return GetParameters(Parameters);
    }

    internal Parameters GetOriginalParameters()
    {
        // Builds fresh Parameters from the current instance instead of returning the cached
        // Parameters or an override's result.
        return new Parameters(this);
    }

    /// <summary>
    /// Gets the input parameters.
    /// </summary>
    [DoNotWrap]
    protected internal virtual Parameters GetParameters(Parameters parameters)
    {
        return parameters;
    }

    /// <summary>
    /// This will return the input values used for optimization.
    /// </summary>
    /// <returns>A set of inputs that are optimization parameters.</returns>
    [GeneratorIgnore]
    public Parameters GetOptimizationParameters(OptimizationParameters parameterValues)
    {
        return this.GetOptimizationParametersSafe(GetOriginalParameters(), parameterValues);
    }

    /// <summary>
    /// Declares the parameters for this script that can be optimized.
    /// </summary>
    /// <remarks>Returns an empty collection of optimization parameters by default.</remarks>
    /// <returns>
    /// A collection of optimization parameters. Each element describes one optimizable parameter. The method returns an
    /// empty collection if no optimization parameters are available.
    /// </returns>
    [DoNotWrap]
    protected internal virtual Parameters GetOptimizationParameters(Parameters parameters, OptimizationParameters parameterValues)
    {
        return parameters;
    }

    /// <summary>
    /// Called when the script is initialized.
    /// </summary>
    [DoNotWrap]
    protected internal virtual void Initialize() { }

    /// <summary>
    /// Called when the script is destroyed.
    /// </summary>
    [DoNotWrap]
    protected internal virtual void OnDestroy() { }

    /// <summary>
    /// Creates a menu item to be added to the chart toolbar when the script is loaded.
    /// </summary>
    /// <returns>The menu item to add, or null if no menu item should be added.</returns>
    public virtual object? CreateChartToolbarMenuItem() => null;

    /// <summary>
    /// Registers an exception with the script.
    /// </summary>
    /// <param name="message">The exception message.</param>
    [ForceWrap]
    public void RegisterException(string message)
    {
        // Replaces any earlier registered exception; only the latest message is kept, and
        // HasErrored becomes true.
        Exception = new Exception(message);
    }

    /// <summary>
    /// Writes a value to the Output window.
    /// </summary>
    /// <param name="value">The value to write.</param>
    protected void Print(object? value)
    {
        // Output is silently dropped when no adapter is attached.
        if (ScriptBase is not { } scriptBase)
        {
            return;
        }

        var valueString = value?.ToString() ?? "null";

        scriptBase.OutputWriteLine(valueString);
    }

    /// <summary>
    /// Provides a mechanism for releasing unmanaged resources used by an object.
    /// </summary>
    public void Dispose()
    {
        // Children are disposed first, depth-first, so each child's OnDestroy has already run when
        // this script's own runs.
        foreach (var script in Children)
        {
            script.Dispose();
        }

        this.OnDestroySafe();
        GC.SuppressFinalize(this);
    }
}

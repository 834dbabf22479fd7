/*
 * Contract for a disposable indicator script with overlay and percentage flags, rescaling options,
 * optional scale precision and a background color series.
 */
using Prilarel.Scripts.Api.Interfaces;
using Prilarel.Scripts.Api.Models;

namespace Prilarel.Scripts.Api.Bases;

public interface IIndicator : IScript, IDisposable
{
    bool IsOverlay { get; }
    bool IsPercentage { get; }
    bool AutoRescale { get; set; }
    bool ApplyBackgroundColorToAllPanels { get; set; }
    int? ScalePrecision { get; }
    Series<Color?> BackgroundColor { get; }
}

namespace Prilarel.Model.Shared
{
    /// <summary>
    /// Values start at 100, so CenterRight is 107; the comments state where each axis is placed.
    /// </summary>
    public enum YAxisType
    {
        ExclusiveLeft = 100,    // Unique Y axis to the chart area which is positioned at Left
        ExclusiveRight,         // Unique Y axis to the chart area which is positioned at Right
        MergeLeft,              // Merging the Y axis on the chart area which is positioned at Left
        MergeRight,             // Marging the Y axis on the chart area which is positioned at Right
        Overlay,                // Appending the Y axis on the chart area
        Invisible,              // Unvisible Y axis, but we have chart area borders
        CenterLeft,             // Center the Y axis on the chart area which is positiontioned at Left
        CenterRight,            // Center the Y axis on the chart area which is positiontioned at Right
    }
}

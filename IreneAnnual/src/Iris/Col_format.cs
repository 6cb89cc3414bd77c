namespace Iris
{
    /// <summary>
    /// How HtmlColumn shows a date: none as given, dashed by day, weeky by week, monthly by month.
    /// </summary>
    enum Col_format
    {
        none = 0,
        dashed,
        weeky,
        monthly,
    }
}

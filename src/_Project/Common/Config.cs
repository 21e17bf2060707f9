/// <summary>
/// The intervals are in milliseconds: 24 * 60 * 60 * 1000 = 86,400,000.
/// </summary>
public class Config
{
    /// <summary>
    /// 1 day 
    /// </summary>
    public static long TIME_TO_GET_UPDATE_LANGUAGE = 24 * 60 * 60 * 1000;

    /// <summary>
    /// 1 day 
    /// </summary>
    public static long TIME_TO_SHOW_CHART_BOOST = 24 * 60 * 60 * 1000;
}

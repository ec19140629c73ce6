using System.Collections.Generic;

/// <summary>
/// The shared table of web-service hosts that RetryManager builds once, upper-case host to code.
/// </summary>
public static class WebServiceHostCache
{
    public static Dictionary<string, int> Hosts { get; set; }
}

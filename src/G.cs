/*
 * Static global access to a settable TextController and one shared ShipFactories instance.
 */
using CMS;

public static class G
{
    public static TextController TextController { get; set; }
    public static readonly ShipFactories ShipFactory = new();
}

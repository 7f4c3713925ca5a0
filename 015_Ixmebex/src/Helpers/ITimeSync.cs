namespace Ixmebex.Helpers {
    /// <summary>
    /// A time synchronisation object a port may carry (decoded from a transceiver model); ports
    /// without one return null.
    /// </summary>
    public interface ITimeSync {
    }
}

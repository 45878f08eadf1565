using System;

using ILOG.Views.Gantt.Data;

namespace ILOG.Views.Gantt.Windows.Forms {
  /// <summary>
  /// Event arguments for schedule sheet component where the zOrder
  /// of a given reservation is requested.
  /// </summary>
  public class QueryReservationZOrderEventArgs : EventArgs {
    private int _zOrder;
    private IReservation _reservation;

    internal QueryReservationZOrderEventArgs(IReservation reservation) {
      // Zero is the answer when no handler assigns a z order.
      _zOrder = 0;
      _reservation = reservation;
    }

    /// <summary>
    /// Returns the reservation for which the zOrder is queried.
    /// </summary>
    /// <value>The reservation for which the zOrder is queried.</value>
    public IReservation Reservation {
      get {
        return _reservation;
      }
    }

    /// <summary>
    /// Sets the reservation for which the zOrder is queried.
    /// </summary>
    /// <param name="reservation">The new reservation.</param>
    internal void SetReservation(IReservation reservation) {
      // Only the reservation is replaced; the z order set by an earlier handler stays unless a
      // handler assigns it again.
      _reservation = reservation;
    }

    /// <summary>
    /// Gets or sets the zOrder for the <see cref="Reservation"/>.
    /// </summary>
    /// <value> The zOrder for the <see cref="Reservation"/>. </value>
    public int ZOrder {
      get {
        return _zOrder;
      }
      set {
        // Any int is accepted, negative values included; no range is enforced here.
        _zOrder = value;
      }
    }
  }

}

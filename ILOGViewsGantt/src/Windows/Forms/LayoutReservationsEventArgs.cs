using System;
using System.Collections;

using ILOG.Views.Gantt.Data;

namespace ILOG.Views.Gantt.Windows.Forms {
  /// <summary>
  /// Event arguments for schedule sheet component. When an event with this
  /// argument type is raised, the application is requested to layout the
  /// reservations for the given resource.
  /// </summary>
  public class LayoutReservationsEventArgs : EventArgs {

    /// <summary>
    /// Read-only view over the row's graphics that yields each graphic's reservation instead of the
    /// graphic itself, so index i here matches index i in the row.
    /// </summary>
    private sealed class ReservationCollection : ICollection {
      private ScheduleSheet.ScheduleSheetRow _row;

      public ReservationCollection(ScheduleSheet.ScheduleSheetRow row) {
        _row = row;
      }

      public int Count {
        get {
          // The count is read live from the row each time, so it follows any change to the row's
          // graphics.
          return _row.Graphics.Count;
        }
      }

      public bool IsSynchronized {
        get {
          return _row.Graphics.IsSynchronized;
        }
      }

      public object SyncRoot {
        get {
          return _row.Graphics.SyncRoot;
        }
      }

      public void CopyTo(Array array, int index) {
        // Every element must be a ReservationGraphicInfo or the cast throws; index is advanced
        // once per element, so the array needs Count free slots from the starting index.
        foreach (ScheduleSheet.ReservationGraphicInfo graphic in _row.Graphics) {
          array.SetValue(graphic.Reservation, index++);
        }
      }

      public IEnumerator GetEnumerator() {
        return new ReservationEnumerator(_row.Graphics);
      }

      /// <summary>
      /// Wraps the row's enumerator and unwraps each graphic when it is read, so Reset and MoveNext
      /// act directly on the underlying enumerator.
      /// </summary>
      private class ReservationEnumerator : IEnumerator {
        private IEnumerator _enumerator;

        public ReservationEnumerator(ICollection collection) {
          _enumerator = collection.GetEnumerator();
        }

        public void Reset() {
          _enumerator.Reset();
        }

        public object Current {
          get {
            ScheduleSheet.ReservationGraphicInfo graphic =
              (ScheduleSheet.ReservationGraphicInfo) _enumerator.Current;
            return graphic.Reservation;
          }
        }

        public bool MoveNext() {
          return _enumerator.MoveNext();
        }
      }
    }

    private ScheduleSheet.ScheduleSheetRow _row;
    private ICollection _reservations;

    internal LayoutReservationsEventArgs(ScheduleSheet.ScheduleSheetRow row) {
      _row = row;
      // Built once over the row rather than copied, so Reservations always reflects the row's
      // current graphics.
      _reservations = new ReservationCollection(row);
    }

    /// <summary>
    /// Gets the resource which reservations are to be layout.
    /// </summary>
    /// <value>The resource which reservations are to be layout.</value>
    public IResource Resource {
      get {
        return _row.Resource;
      }
    }

    /// <summary>
    /// Returns the reservations to be layout.
    /// </summary>
    /// <value>The reservations to be layout.</value>
    public ICollection Reservations {
      get {
        return _reservations;
      }
    }

    /// <summary>
    /// Returns the y location of a reservation.
    /// </summary>
    /// <param name="index">The index of a reservation within the
    /// <see cref="Reservations" /> collection.</param>
    /// <returns>The y position of a reservation.The value is expressed in
    /// view coordinates.</returns>
    public float GetYPosition(int index) {
      // Index is a position in Reservations, which shares its order with the row's graphics; an
      // out-of-range index fails in the row's indexer.
      ScheduleSheet.ReservationGraphicInfo graphic =
        (ScheduleSheet.ReservationGraphicInfo) _row.Graphics[index];
      return graphic.Offset;
    }

    /// <summary>
    /// Sets the y location of a reservation.
    /// </summary>
    /// <param name="index">The index of a reservation within the
    /// <see cref="Reservations"/> collection.</param>
    /// <param name="position">The new y position, in view coordinates.</param>
    public void SetYPosition(int index, float position) {
      ScheduleSheet.ReservationGraphicInfo graphic =
        (ScheduleSheet.ReservationGraphicInfo) _row.Graphics[index];
      // Writes straight into the row's graphic, so the change is visible to the row without
      // further steps.
      graphic.Offset = position;
    }

    /// <summary>
    /// Returns the z order of a reservation.
    /// </summary>
    /// <param name="index">The index of a reservation within the
    /// <see cref="Reservations"/> collection.</param>
    /// <returns>The z order of a reservation.</returns>
    public int GetZOrder(int index) {
      ScheduleSheet.ReservationGraphicInfo graphic =
        (ScheduleSheet.ReservationGraphicInfo) _row.Graphics[index];
      return graphic.zOrder;
    }

    /// <summary>
    /// Sets the z order of a reservation.
    /// </summary>
    /// <param name="index">The index of a reservation within the
    /// <see cref="Reservations"/> collection.</param>
    /// <param name="zOrder">The new z order.</param>
    public void SetZOrder(int index, int zOrder) {
      ScheduleSheet.ReservationGraphicInfo graphic =
        (ScheduleSheet.ReservationGraphicInfo) _row.Graphics[index];
      // Like SetYPosition, this writes through to the row's graphic in place.
      graphic.zOrder = zOrder;
    }
  }
}

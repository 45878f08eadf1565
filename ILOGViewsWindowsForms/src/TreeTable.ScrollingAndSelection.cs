namespace ILOG.Views.Windows.Forms
{
	using System.ComponentModel;
	using System.Windows.Forms;
	using System;
	using System.Drawing;
	using System.Runtime.CompilerServices;
	using System.Security.Permissions;
    using ILOG.Views.Internal;
    using System.Drawing.Printing;
    using System.Drawing.Imaging;
    using ILOG.Views.Internal.Drawing;
    using ILOG.Views.Internal.Collections;

	///	<summary>
	///	Displays a hierarchical table of data.
	///	</summary>
	///	<seealso cref="ILOG.Views.Windows.Forms.TreeNode"/>
	///	<seealso cref="ILOG.Views.Windows.Forms.TableColumn"/>
	///	<seealso cref="ILOG.Views.Windows.Forms.AutoSizeMode"/>
	///	<seealso cref="ILOG.Views.Windows.Forms.RowControllerChangeEventHandler"/>
	///	<seealso cref="ILOG.Views.Windows.Forms.DrawTableCellEventHandler"/>
	///	<seealso cref="ILOG.Views.Windows.Forms.TableSelectionChangedEventHandler"/>
	///	<include file='../ILOG.Views.NET.Doc.xml' path='ILOG.Views.NET/Winforms/Members[@name="TreeTable"]/*'/>
	public partial class TreeTable : System.Windows.Forms.Control, IRowController, System.ComponentModel.ISupportInitialize
	{
		private void ScrollWindow( int x, int y )
		{
			// Do a standard scroll by just updating the display.
			if ( x == 0 && y == 0 )
				return ;

			// Only single-axis scrolls are blitted; a diagonal scroll or a control without a
			// window handle falls back to a full repaint.
			if ( ! IsHandleCreated || ( x != 0 && y != 0 ) )
			{
				InternalInvalidate() ;
				return ;
			}

			Rectangle r = this.ClientRectangle ;
			// A vertical scroll must leave the column header band alone, so the blit rectangle
			// starts below it.
			if ( y != 0 )
			{
				r.Y += this.VisibleColumnHeaderHeight ;
				r.Height -= this.VisibleColumnHeaderHeight ;
			}
			// The horizontal scroll bar strip is never part of the blitted area, whichever axis
			// moves.
			r.Height -= this.HScrollBarHeight ;
			// A horizontal scroll must leave the row header band alone, so the blit rectangle is
			// narrowed by its width.
			if ( x != 0 )
			{
				r.Width -= this.VisibleRowHeaderWidth ;

                // In left-to-right layout the row headers sit on the left, so the blit area starts
                // after them. In right-to-left layout they sit on the right, and the on-screen
                // shift is mirrored.
                if ( !IsRightToLeft() )
				{
					r.X += this.VisibleRowHeaderWidth ;
				}
				else
				{
					x = -x ;
				}
			}

			// ScrollWindow is skipped when the headers and scroll bar leave no area to move, for
			// example on a very small control.
			if ( r.Height > 0 && r.Width > 0 )
			{
				RECT rect1 = new RECT( r ) ;
				UnsafeNativeMethods.ScrollWindow( this.Handle, x, y, ref rect1, ref rect1 );
			}

			// The tiled background is offset by _horizontalOffset when painted. After a horizontal
			// scroll the row header strip, which was not blitted, has to be repainted so its
			// background tiles match the grid again.
			if ( x != 0 && this.BackgroundImage != null && this.VisibleRowHeaderWidth != 0 )
			{
				r = this.ClientRectangle ;
				if ( IsRightToLeft() )
				{
					r.X = r.Right - this.VisibleRowHeaderWidth ;
				}
				r.Width = this.VisibleRowHeaderWidth ;
				// Only the row header strip below the column headers is invalidated. In
				// right-to-left layout that strip is on the right edge.
				r.Y = this.VisibleColumnHeaderHeight ;
				InternalInvalidate( r ) ;
			}
		}

		[Browsable(false)]
		[ReadOnly(true)]
		[DesignerSerializationVisibility( System.ComponentModel.DesignerSerializationVisibility.Hidden )]
		public int HorizontalOffset
		{
			get
			{
				return _horizontalOffset ;
			}
			set
			{
				HorizontalScrollTo( value ) ;
			}
		}

		[ReadOnly(true)]
		[DesignerSerializationVisibility( System.ComponentModel.DesignerSerializationVisibility.Hidden )]
		[Browsable(false)]
		internal int VerticalOffset
		{
			get
			{
				return _verticalOffset ;
			}
		}

		private void HorizontalScrollTo( int value )
		{
			ScrollTo( value, this.VerticalOffset ) ;
		}

		private void VerticalScrollTo( int value )
		{
			ScrollTo( this.HorizontalOffset, value ) ;
		}

		/// <summary>
		/// This is the single place where both offsets change. x is clamped to the range the scroll
		/// bar can reach. y is first snapped to the top of a row and then clamped, so the vertical
		/// offset always lines up with a row start unless the clamp cuts it off.
		/// </summary>
		private void ScrollTo( int x, int y )
		{
			x = System.Math.Max( _hScrollBar.Minimum, x ) ;
			// The largest reachable value is Maximum - LargeChange + 1. For example, with Maximum
			// 499 and LargeChange 100, x can be at most 400.
			x = System.Math.Min( _hScrollBar.Maximum - _hScrollBar.LargeChange + 1, x ) ;

			// Check that the vertical is aligned on a row index.
			int rowIndex = System.Math.Max(0, System.Math.Min(this.RowIndexFromPosition(y), RowCount-1));
			// RowIndexFromPosition is bounded to 0..RowCount-1 before use. With no rows the index
			// stays 0 and PositionFromRowIndex(0) gives the offset.
			y = this.PositionFromRowIndex(rowIndex) ;
			y = System.Math.Max( _vScrollBar.Minimum, y ) ;
			y = System.Math.Min( _vScrollBar.Maximum - _vScrollBar.LargeChange + 1, y ) ;

			// Both flags are raised while the scroll bar values are set here, so
			// HandleHorizontalScroll and HandleVerticalScroll ignore the value-changed events they
			// would otherwise raise. Without them, this method would re-enter itself.
			this.SetFlag( FlagScrollingHorizontally, true ) ;
			this.SetFlag( FlagSettingVerticalScrollbarValues, true ) ;
			if ( x != _hScrollBar.Value )
			{
				_hScrollBar.Value = x ;
			}
			if ( y != _vScrollBar.Value )
			{
				_vScrollBar.Value = y ;
			}
			this.SetFlag( FlagSettingVerticalScrollbarValues, false ) ;
			this.SetFlag( FlagScrollingHorizontally, false ) ;

			// The stored offsets still hold the old values at this point. The comparisons and the
			// ScrollWindow deltas below depend on them being updated only afterwards.
			if ( x != this.HorizontalOffset ||
				 y != this.VerticalOffset )
			{
				// Any editor is closed and any tooltip is hidden before moving. Both are
				// positioned relative to the old offsets.
				StopEditing();
				if ( _tooltip != null )
				{
					_tooltip.SetToolTip( this, null ) ;
					_tooltipObject.Width = -1 ;
					_tooltip.Active = false ;
				}

				bool firstVisibleRowChanged = ( y != this.VerticalOffset ) ;
				// Horizontal moves, and vertical moves made while the first visible row is
				// adjusting (for example while the thumb is dragged), are blitted. Other vertical
				// moves repaint everything.
				if ( this.FirstVisibleRowAdjusting ||
					 ! firstVisibleRowChanged )
				{
					// The deltas are old minus new. Scrolling down by 20 pixels gives y = -20,
					// which moves the content up.
					ScrollWindow( this.HorizontalOffset - x, this.VerticalOffset - y ) ;
				}
				else
				{
					InternalInvalidate() ;
				}

				_horizontalOffset = x ;
				_verticalOffset = y ;

				// In adjusting mode the paint is forced right away, so the view follows the thumb
				// during a drag and does not wait for idle.
				if ( this.FirstVisibleRowAdjusting )
				{
					Update() ;
				}
				// Row controller listeners and the columns are told only when the first visible
				// row changes. A horizontal-only scroll raises no event.
				if ( firstVisibleRowChanged )
				{
					this.OnRowControllerChanged( new RowControllerChangeEventArgs( this.FirstVisibleRow ) ) ;
				}
			}
		}

		/// <summary>
		/// Recomputes the vertical scroll bar range from the total row height and the visible
		/// height, then snaps the current value back onto a row start.
		/// </summary>
		private void UpdateVerticalScroll()
		{
			int rowCount = RowCount ;
			int value = _vScrollBar.Value;
			int visibleHeight = GetVisibleHeight() ;
			int rowHeightSum = GetRowHeightSum() ;

			int newMinimum = 0 ;
			int newMaximum = rowHeightSum ;

			int newLargeChange = visibleHeight ;

            // Redim maximum last row subpart isn't visible
			if ( rowHeightSum > visibleHeight )
			{
				int lastRowStart = rowHeightSum - visibleHeight ;
				int lastRow = RowIndexFromPosition(lastRowStart);
				if (rowCount != 0 && lastRow < rowCount)
				{
					newMaximum += Math.Max( 0, GetRowHeight(lastRow) - lastRowStart + PositionFromRowIndex(lastRow) - 1) ;
				}
			}
						
			// When everything fits, LargeChange is capped at Maximum + 1. That equality is what
			// disables the bar below.
			if ( newLargeChange > newMaximum + 1 )
			{
				newLargeChange = newMaximum + 1 ;
			}
			// The value is pulled back to the last reachable position, so shrinking the content
			// never leaves blank space at the bottom.
			if ( value > newMaximum - newLargeChange + 1 )
			{
				value = newMaximum - newLargeChange + 1 ;
			}
			value = Math.Max( newMinimum, Math.Min( newMaximum, value ) ) ;
            
			// The flag stops the scroll bar's own change events from re-entering
			// HandleVerticalScroll while the range is rebuilt.
			SetFlag( FlagSettingVerticalScrollbarValues, true ) ;
			if ( _vScrollBar.Minimum != newMinimum )
			{
				_vScrollBar.Minimum = newMinimum ;
			}
			if ( _vScrollBar.Maximum != newMaximum )
			{
				_vScrollBar.Maximum = newMaximum ;
			}
			if ( _vScrollBar.LargeChange != newLargeChange )
			{
				_vScrollBar.LargeChange = newLargeChange ;
			}
			if ( _vScrollBar.Value != value )
			{
				_vScrollBar.Value = value ;
			}
			// SmallChange is 0 because line steps are computed per row in
			// HandleVerticalScrollBarScroll, not taken from a fixed step.
			_vScrollBar.SmallChange = 0 ;
            // The bar is disabled exactly when the visible height covers all the rows.
            _vScrollBar.Enabled = ( newLargeChange != newMaximum + 1 ) ;
			SetFlag( FlagSettingVerticalScrollbarValues, false ) ;

			// The snap is applied through VerticalScrollTo, so the stored offset and the repaint
			// stay consistent with the new range.
			int indexValue = RowIndexFromPosition( value );
			VerticalScrollTo( PositionFromRowIndex( indexValue ) ) ;
		}

		/// <summary>
		/// Returns the horizontal offset that brings the column fully into view, or the current
		/// offset if it is already visible. With no columns it returns 0 without checking the
		/// index.
		/// </summary>
		private int GetEnsureColumnVisibleOffset( int columnIndex )
		{
			if ( Columns.Count == 0 )
			{
				return 0 ;
			}

			if ( columnIndex < 0 || columnIndex >= Columns.Count )
			{
				throw new System.IndexOutOfRangeException( "Invalid column index" ) ;
			}

			int newHorizontalOffset = this.HorizontalOffset ;
			int columnLeft = 0 ;
			for ( int i = 0 ; i < columnIndex ; i++ )
			{
				columnLeft += _columns[i].Width ;
			}

			// A column that starts at or to the left of the viewport is aligned to the left edge.
			if ( columnLeft <= this.HorizontalOffset )
			{
                newHorizontalOffset = columnLeft;
            }
			else
			{
				// The space for cells excludes the row header and the vertical scroll bar.
				int availableWidth = this.ClientSize.Width - this.VisibleRowHeaderWidth - this.VScrollBarWidth ;

				if ( columnLeft + _columns[columnIndex].Width - this.HorizontalOffset > availableWidth )
				{
					// A column that overflows on the right is aligned to the right edge. If it is
					// wider than the viewport, it is aligned left instead, so its start stays
					// visible. Example: left 300, width 100, available 250 gives an offset of 150.
					if ( availableWidth >= _columns[columnIndex].Width )
					{
						newHorizontalOffset = columnLeft + _columns[columnIndex].Width - availableWidth;
					}
					else
					{
						newHorizontalOffset = columnLeft;
					}
				}
			}
            return newHorizontalOffset;
        }

        /// <summary>
        /// Returns the vertical offset that brings the row fully into view, or the current offset
        /// if it already fits. With no rows it returns 0 without checking the index.
        /// </summary>
        private int GetEnsureRowVisibleOffset( int rowIndex )
		{
            if ( RowCount == 0 )
                return 0;

            if (rowIndex < 0 || rowIndex >= RowCount)
			{
				throw new System.IndexOutOfRangeException( "Invalid row index" ) ;
			}

			int rowTop = PositionFromRowIndex( rowIndex ) ;
			int rowRelativeTopPosition = rowTop - this.VerticalOffset ;
			int newVerticalOffset = 0 ;

			if ( rowRelativeTopPosition <= 0 )
			{
				newVerticalOffset = rowTop ;
			}
			else
			{
				int previousVisibleHeight = GetRowHeight(rowIndex) ;
				int rowRelativeBottomPosition = rowRelativeTopPosition + previousVisibleHeight ;
				int availableHeight = GetVisibleHeight() ;
				// When the visible height is 0 or less, for example when the control is collapsed,
				// the offset is left unchanged instead of computing a negative target.
				if ( availableHeight > 0 && rowRelativeBottomPosition > availableHeight )
				{
					int rowHeightSum = GetRowHeightSum() ;
					// This aligns the row's bottom with the viewport bottom. That offset usually
					// lands in the middle of an earlier row.
					newVerticalOffset = rowTop - availableHeight + previousVisibleHeight ;

					int newFirstVisibleRowIndex = RowIndexFromPosition(newVerticalOffset);
					// The offset is pushed past the partly cut row to the next row start. The
					// first visible row is then a whole row, and the target row may end up with a
					// gap below it. Example: rows 30 px, target row 5 (top 150), visible 100. The
					// offset is 80, in row 2 which starts at 60, so 30 - 20 = 10 is added, giving
					// 90 (row 3).
					if ( newFirstVisibleRowIndex != rowIndex && newFirstVisibleRowIndex < RowCount )
					{
						newVerticalOffset += Math.Max( 0, GetRowHeight(newFirstVisibleRowIndex) - (newVerticalOffset - PositionFromRowIndex(newFirstVisibleRowIndex)));
					}
				}
				else
				{
					newVerticalOffset = this.VerticalOffset ;
				}
			}

            return newVerticalOffset;
		}
        
        /// <summary>
        /// Ensures that the cell at the specified row and column index is visible.
        /// </summary>
        /// <param name="columnIndex">Index of the column to be scrolled into view.</param>
        public void EnsureColumnVisible( int columnIndex )
		{
            HorizontalScrollTo( GetEnsureColumnVisibleOffset( columnIndex ) ) ;
        }

        /// <summary>
        /// Ensures that the cell at the specified row index is visible.
        /// </summary>
        /// <param name="rowIndex">Index of the row to be scrolled into view.</param>
        public void EnsureRowVisible( int rowIndex )
		{
            VerticalScrollTo( GetEnsureRowVisibleOffset( rowIndex ) ) ;
		}

        /// <summary>
        /// Ensures that the rows at the specifies range are visibles (if possible).
        /// </summary>
        /// <param name="startIndex">the starting index of the row to be scrolled into view.</param>
        /// <param name="endIndex">the ending index of the row to be scrolled into view.</param>
        public void EnsureRowVisible( int startIndex, int endIndex )
        {
            // The method only ever scrolls down. If the end row is already visible, or above the
            // view, nothing happens.
            int vOffset = VerticalOffset ;
            int newOffset = GetEnsureRowVisibleOffset( endIndex );
            if ( newOffset > vOffset )
            {
                int localOffset = PositionFromRowIndex( startIndex );
                // When the range is taller than the view, the start row wins and is placed at the
                // top.
                if ( newOffset > localOffset )
                {
                    newOffset = localOffset;
			    }
                VerticalScrollTo( newOffset );
            }
        }

        /// <summary>
        /// Ensures that the cell at the specified row and column indexes index is visible.
        /// </summary>
        /// <param name="rowIndex">Index of the row to be scrolled into view.</param>
        /// <param name="columnIndex">Index of the column to be scrolled into view.</param>
		public void EnsureVisible( int rowIndex, int columnIndex )
		{
			// Both offsets are computed before the scroll, so the move happens in one step and may
			// be a diagonal repaint.
			ScrollTo( GetEnsureColumnVisibleOffset( columnIndex ), GetEnsureRowVisibleOffset( rowIndex ) ) ;
		}

		private void HandleHorizontalScroll( object sender, EventArgs e )
		{
			// The event came from ScrollTo setting the value itself.
			if ( GetFlag( FlagScrollingHorizontally ) )
			{
				return ;
			}

			int value = _hScrollBar.Value ;
			try
			{
				// Any pending edit is committed before scrolling. When validation fails while the
				// editor stays open, the scroll bar value is reverted to the current offset, so
				// the edited cell does not move away.
				InternalValidateEditing();
			}
			catch ( Exception exception )
			{
				System.UnhandledExceptionEventArgs errorArguments = new UnhandledExceptionEventArgs( exception, false ) ;
				OnInteractionException( errorArguments ) ;
				// Validation is aborted: restore the current value of the scrollbar
				if ( IsEditing() )
				{
					value = _horizontalOffset ;
				}
			}

			HorizontalScrollTo( value );
			// An immediate paint keeps the content in step with scroll bar clicks.
			Update();
		}

		/// <summary>
		/// Used for the vertical bar. Line steps move by one row's height; anything else snaps the
		/// current value to the start of its row. -1 means "no change".
		/// </summary>
		private int GetNewScrollBarValue( ScrollEventType type )
		{
			int index;
			int position;
			switch ( type )
			{
				case ScrollEventType.SmallIncrement:
				{
					index = RowIndexFromPosition(_vScrollBar.Value);
					// No line step down once the top row is already the last row. The bar keeps
					// its own value.
					if ( index >= RowCount-1)
					{
						return -1;
					}
					// One step down moves by the height of the current top row, capped at the last
					// reachable value.
					return Math.Min(_vScrollBar.Value + GetRowHeight(index), _vScrollBar.Maximum - _vScrollBar.LargeChange + 1 );
				}
				case ScrollEventType.SmallDecrement:
				{
					index =  RowIndexFromPosition(_vScrollBar.Value);
					if (index <= 0)
					{
						return 0;
					}
					// One step up moves by the height of the row above the current top row.
					return Math.Max( 0, _vScrollBar.Value - GetRowHeight(index - 1));
				}
				default:
				{
					// The index is bounded so an empty table, or a value past the end, still maps
					// onto a valid row position.
					index =  Math.Max( 0, Math.Min( RowIndexFromPosition( _vScrollBar.Value ),RowCount-1) );
					position = this.PositionFromRowIndex(index);
					return position;
				}
			}
		}

		private void HandleVerticalScrollBarScroll(object sender, ScrollEventArgs e)
		{
		  switch (e.Type)
		  {
			  // SmallChange is 0, so line clicks would not move without this override.
			  case ScrollEventType.SmallDecrement:
			  case ScrollEventType.SmallIncrement:
				{
					// Intercept the action to handle the scroll behavior
					// according with the row sizes
					int newValue = GetNewScrollBarValue( e.Type ) ;
					if (newValue >= 0)
					{
						e.NewValue = newValue ;
					}
				  break;
				}
              // When the drag or track ends, the value snaps to a row start and the earlier
              // adjusting state is restored.
              case ScrollEventType.EndScroll:
                  {
                      // Align the final position on a row
                      int newValue = GetNewScrollBarValue( e.Type ) ;
                      if (newValue >= 0)
                      {
                          e.NewValue = newValue ;
                      }
                      // Release adjusting mode
                      if (FirstVisibleRowAdjusting)
                          FirstVisibleRowAdjusting = _oldAdjusting;
                      break;
                  }
                 // Any other scroll type (thumb track, page) turns on adjusting mode, so ScrollTo
                 // blits and paints at once. The previous state is saved only when adjusting mode
                 // was off, so nested events do not overwrite it.
                 default:
                    {
                         // Adjust mode
                        if (!FirstVisibleRowAdjusting)
                        {
                            _oldAdjusting = FirstVisibleRowAdjusting;
                            FirstVisibleRowAdjusting = true;
                        }
                        break;
                    }
          }
		  
		}

		private void HandleVerticalScroll(object sender, EventArgs e)
		{
			// The event came from ScrollTo or UpdateVerticalScroll setting the value, not from the
			// user.
			if ( GetFlag( FlagSettingVerticalScrollbarValues ) )
			{
				return ;
			}

			int value = _vScrollBar.Value ;
			try
			{
				InternalValidateEditing() ;
			}
			catch ( Exception exception )
			{
				System.UnhandledExceptionEventArgs errorArguments = new UnhandledExceptionEventArgs( exception, false ) ;
				OnInteractionException( errorArguments ) ;
				// Validation is aborted: restore the current value of the scrollbar
				if ( IsEditing() )
				{
					// When validation fails with the editor still open, the scroll bar is moved
					// back to the current offset.
					value = _verticalOffset ;
				}
			}

			VerticalScrollTo( value ) ;
			Update() ;
		}

        /// <summary>
        /// Notifies the control that a property of its columns or rows has changed.
        /// </summary>
        /// <seealso cref="OnRowControllerChanged"/>
		protected virtual void OnRowControllerChanged(RowControllerChangeEventArgs e) 
		{
            // Call the columns to update their state
            foreach (TableColumn column in this.Columns)
            {
                column.RowControllerChanged(e);
            }
			if (n != null)
			{
				n(this, e);
			}
		}

        /// <summary>
        /// Occurs when the table draw cells in owner draw mode.
        /// </summary>
        /// <seealso cref="ILOG.Views.Windows.Forms.DrawTableCellEventHandler"/>
		[Category( "Behavior" ), Description( "Occurs when the table draw cells in owner draw mode." )]
		public event DrawTableCellEventHandler DrawTableCell 
		{
			[MethodImpl( MethodImplOptions.Synchronized )]
				add
			{
				q += value ;
			}
			[MethodImpl( MethodImplOptions.Synchronized )]
				remove
			{
				q -= value ;
			}
		}
        /// <summary>
        /// Occurs when the selection has changed on the control.
        /// </summary>
        /// <seealso cref="ILOG.Views.Windows.Forms.TableSelectionChangedEventHandler"/>
		[Category( "Behavior" ), Description( "Occurs when the selection has changed on the control." )]
		public event TableSelectionChangedEventHandler SelectionChanged 
		{
			[MethodImpl( MethodImplOptions.Synchronized )]
				add
			{
				t += value ;
			}
			[MethodImpl( MethodImplOptions.Synchronized )]
				remove
			{
				t -= value ;
			}
		}
        /// <summary>
        /// Notifies the control that the selection has changed.
        /// </summary>
        /// <seealso cref="TableSelectionChangedEventArgs"/>
		protected virtual void OnSelectionChanged( TableSelectionChangedEventArgs e ) 
		{
			if ( t != null ) 
			{
				t(this, e);
			}
		}

        /// <summary>
        /// Gets or sets whether the selection is changing using the keyboard or any other incremental mean.
        /// </summary>
		[Browsable(false)]
        [DesignerSerializationVisibility( System.ComponentModel.DesignerSerializationVisibility.Hidden )]
		public bool SelectionAdjusting
		{
			get
			{
				return _selectionAdjusting ;
			}
			// Changes made while adjusting are collected into
			// _firstChangedIndex/_lastChangedIndex. When the flag changes, whatever was collected
			// is reported once with the new flag value.
			set
			{
				if ( _selectionAdjusting != value )
				{
					_selectionAdjusting = value ;
					RaiseSelectionChanged( value ) ;
				}
			}
		}

        /// <summary>
        /// Raises the selection changed event.
        /// </summary>
        /// <param name="isAdjusting">true if the selection is changing temporarily, false otherwise.</param>
		private void RaiseSelectionChanged( bool isAdjusting )
		{
			// -1 means nothing has been collected since the last report, so no event is raised.
			if ( _lastChangedIndex == -1 )
			{
				return ;
			}

			int firstIndex = _firstChangedIndex ;
			int lastIndex = _lastChangedIndex ;

			// The range is reset before raising, so handlers that change the selection start a new
			// range.
			_firstChangedIndex = MAX ;
			_lastChangedIndex = -1 ;

			RaiseSelectionChanged( firstIndex, lastIndex, isAdjusting ) ;
		}

        /// <summary>
        /// Raises the selection changed event.
        /// </summary>
        /// <param name="firstIndex">the index of the first changed element.</param>
        /// <param name="lastIndex">the index of the last changed element.</param>
        /// <param name="isAdjusting">true if the selection is changing temporarily, false otherwise.</param>
		private void RaiseSelectionChanged( int firstIndex, int lastIndex, bool isAdjusting )
		{
			// While adjusting, pending paints are flushed first, so keyboard-driven selection is
			// shown before handlers run.
			if ( isAdjusting )
			{
				Update() ;
			}

			// Example: firstIndex 3 and lastIndex 7 give a count of 5 rows.
			OnRowControllerChanged( new RowControllerChangeEventArgs( RowControllerAction.SelectionChanged, firstIndex, lastIndex - firstIndex + 1 ) ) ;

			TableSelectionChangedEventArgs e = new TableSelectionChangedEventArgs( firstIndex, lastIndex, isAdjusting ) ;
			OnSelectionChanged( e ) ;
		}

        /// <summary>
        /// Raises the selection changed event.
        /// </summary>
        /// <param name="firstIndex">the index of the first changed element.</param>
        /// <param name="lastIndex">the index of the last changed element.</param>
        /// <remarks>
        /// Calls RaiseSelectionChanged(firstIndex, lastIndex, SelectionAdjusting)
        /// </remarks>
		private void RaiseSelectionChanged( int firstIndex, int lastIndex )
		{
			RaiseSelectionChanged( firstIndex, lastIndex, SelectionAdjusting ) ;
		}

        /// <summary>
        /// Raises the selection changed event.		
        /// </summary>
        /// <remarks>
        /// Calls RaiseSelectionChanged(_firstAdjustedIndex, _lastAdjustedIndex)
        /// </remarks>
		private void RaiseSelectionChanged()
		{
			// _firstAdjustedIndex/_lastAdjustedIndex hold the span touched by the last
			// ChangeSelectionInterval. -1 means no row actually changed state, so no event is
			// raised.
			if ( _lastAdjustedIndex == -1 )
			{
				return ;
			}
            // While adjusting, the span is also added to the changed range, so the final report
            // when adjusting ends covers every row touched during the adjustment.
            if ( SelectionAdjusting )
            {
                _firstChangedIndex = Math.Min(_firstChangedIndex, _firstAdjustedIndex);
                _lastChangedIndex  = Math.Max(_lastChangedIndex,  _lastAdjustedIndex);
            }
			int firstIndex = _firstAdjustedIndex ;
			int lastIndex = _lastAdjustedIndex ;

			// The span is reset before raising, so a selection change made from a handler is
			// tracked separately.
			_firstAdjustedIndex = MAX ;
			_lastAdjustedIndex = -1 ;

			RaiseSelectionChanged( firstIndex, lastIndex ) ;
		}

        /// <summary>
        /// Gets a value indicating whether the specified row is selected.
        /// </summary>
        /// <param name="rowIndex">Index of row to be tested.</param>
        /// <returns>true if the specified row is selected; false otherwise.</returns>
		public bool IsSelected( int rowIndex )
		{
			if ( rowIndex < 0 || rowIndex >= _rows.Count )
			{
				throw new System.IndexOutOfRangeException( "rowIndex must be between 0 and RowCount-1" );
			}

			// Membership is kept by row object, not by index. A selection therefore follows the
			// row, and indices are recomputed on demand.
			return _selectedRows.Count != 0 && _selectedRows.Contains( GetRow(rowIndex) );
		}

        /// <summary>
        /// Selects the specified row.
        /// </summary>
        /// <param name="rowIndex">The index of the row to be selected.</param>
        /// <param name="value">true to select the specified indices; otherwise, false.</param>
		public void SetSelected( int rowIndex, bool value )
		{
			if ( rowIndex < 0 || rowIndex >= RowCount )
			{
				throw new System.IndexOutOfRangeException( "rowIndex must be between 0 and RowCount-1" );
			}

			if ( value )
			{
				AddSelectionInterval( rowIndex, rowIndex ) ;
			}
			else
			{
				RemoveSelectionInterval( rowIndex, rowIndex ) ;
			}
		}

        /// <summary>
        /// Gets the indices of the selected rows in this control.
        /// </summary>
        /// <returns>an array of integers containing the indices of the selected rows.</returns>
		public int [] GetSelection()
		{
			// Indices are computed from the row values and sorted, so the result is in ascending
			// row order whatever the set order.
			int [] selection = new int [ _selectedRows.Count ];
			int index = 0 ;
			foreach ( TreeTable.TableRow row in _selectedRows )
			{
				selection[ index++ ] = this.IndexOfRow(row.value) ;
			}
			System.Array.Sort( selection ) ;
			return selection ;
		}

        /// <summary>
        /// Gets the selected objects of the table.
        /// </summary>
        /// <returns>an array of objects containing the selected objects.</returns>
		public object [] GetSelectedRows()
		{
			int [] selection = GetSelection() ;

			object [] selectedRows = new object [ selection.Length ];
			for ( int i = 0 ; i < selection.Length ; i++ )
			{
				selectedRows[ i ] = GetValueAt( selection[ i ] ) ;
			}
			return selectedRows ;
		}

        /// <summary>
        /// Gets a value indicating whether the selection is empty.
        /// </summary>
        /// <returns>true if the selection is empty; otherwise, false.</returns>
		public bool IsSelectionEmpty()
		{
			return _selectedRows.Count == 0 ;
		}

        /// <summary>
        /// Deselects all rows in the view.
        /// </summary>
		public void ClearSelection()
		{
			if ( !IsSelectionEmpty() )
			{
				// _minSelectedIndex.._maxSelectedIndex covers every selected row, so clearing that
				// span empties the selection.
				RemoveSelectionInterval( _minSelectedIndex, _maxSelectedIndex ) ;
			}
		}

        /// <summary>
        /// Deselects the specified range of rows.
        /// </summary>
        /// <param name="index0">The starting index of the range of rows to be selected.</param>
        /// <param name="index1">The ending index of the range of rows to be selected.</param>
		public void RemoveSelectionInterval( int index0, int index1 )
		{
			RemoveSelectionInterval( index0, index1, true ) ;
		}

        /// <summary>
        /// Deselects the specified range of rows.
        /// </summary>
        /// <param name="index0">The starting index of the range of rows to be selected.</param>
        /// <param name="index1">The ending index of the range of rows to be selected.</param>
        /// <param name="invalidate">true to invalidate the deselected portion, false otherwise.</param>
		private void RemoveSelectionInterval( int index0, int index1, bool invalidate )
		{
			if ( index0 < 0 || index0 >= RowCount )
			{
				throw new System.IndexOutOfRangeException( "index0 must be between 0 and RowCount-1" );
			}
			if ( index1 < 0 || index1 >= RowCount )
			{
				throw new System.IndexOutOfRangeException( "index1 must be between 0 and RowCount-1" );
			}

			int clearMin = Math.Min( index0, index1 );
			int clearMax = Math.Max( index0, index1 );

			// Optimization : just unselect if we know that there is none
			// of the range to select.
			int setMin = MAX ;
			int setMax = -1 ;
			ChangeSelectionInterval( clearMin, clearMax, setMin, setMax, invalidate );
		}

        /// <summary>
        /// Selects the specified range of rows, if
        /// rows are not already selected.
        /// </summary>
        /// <param name="index0">The starting index of the range of rows to be selected.</param>
        /// <param name="index1">The ending index of the range of rows to be selected.</param>
        public void AddSelectionInterval( int index0, int index1 )
		{
			if ( index0 < 0 || index0 >= RowCount )
			{
				throw new System.IndexOutOfRangeException( "index0 must be between 0 and RowCount-1" );
			}
			if ( index1 < 0 || index1 >= RowCount )
			{
				throw new System.IndexOutOfRangeException( "index1 must be between 0 and RowCount-1" );
			}
				
			// Optimization : just select if we know that there is none
			// of the range to unselect.
			int clearMin = System.Int32.MaxValue ;
			int clearMax = -1 ;
			int setMin = Math.Min( index0, index1 );
			int setMax = Math.Max( index0, index1 );
			ChangeSelectionInterval( clearMin, clearMax, setMin, setMax, true );

		}

        /// <summary>
        /// Selects the specified range of rows.
        /// </summary>
        /// <param name="index0">Start index</param>
        /// <param name="index1">End index</param>
		public void SetSelectionInterval( int index0, int index1 )
		{
			if ( index0 < 0 || index0 >= RowCount )
			{
				throw new System.IndexOutOfRangeException( "index0 must be between 0 and RowCount-1" );
			}
			if ( index1 < 0 || index1 >= RowCount )
			{
				throw new System.IndexOutOfRangeException( "index1 must be between 0 and RowCount-1" );
			}

			// Clearing the old min..max span while setting the new one replaces the selection.
			// Rows in both spans are skipped by the clear.
			int clearMin = this._minSelectedIndex;
			int clearMax = this._maxSelectedIndex;
			int setMin = Math.Min( index0, index1 );
			int setMax = Math.Max( index0, index1 );
			ChangeSelectionInterval( clearMin, clearMax, setMin, setMax, true );
		}

        /// <summary>
        /// Changes the selection from the beginning.
        /// </summary>
        /// <param name="clearMin">start of index range to clear</param>
        /// <param name="clearMax">end of index range to clear (NOTE: INCLUSIVE!)</param>
        /// <param name="setMin">start of index range to set</param>
        /// <param name="setMax">end of index range to set</param>
        /// <remarks>NOTE: INCLUSIVE BOUNDARY!</remarks>
		private void ChangeSelectionInterval( int clearMin, int clearMax, int setMin, int setMax, bool invalidate )
		{
			// Both ranges are inclusive. The loop covers their union, and an empty range
			// (MaxValue..-1) adds nothing to it.
			int min = Math.Min( setMin, clearMin );
			int max = Math.Max( setMax, clearMax );
			for ( int index = min ; index <= max ; index++ )
			{
				bool clear = ( index >= clearMin && index <= clearMax ) ;
				bool set = ( index >= setMin && index <= setMax ) ;
				if ( set )
				{
					// Don't clear the index if it going to be selected
					if ( clear )
					{
						clear = false ;
					}
				}
				if ( set ) 
				{
					SetSelectedState( index, true ) ;
				}
				if ( clear ) 
				{
					SetSelectedState( index, false ) ;
				}
			}

			if ( invalidate )
			{
				// The repaint covers the whole min..max span, even though only some rows in it may
				// have changed.
				InternalInvalidate( GetRowBounds( min, max ) ) ;
			}

            // An event is raised only when SetSelectedState recorded an actual change.
            RaiseSelectionChanged();
		}

        /// <summary>
        /// Sets the selection state of the specified row.
        /// </summary>
        /// <param name="rowIndex">Index of row to be changed.</param>
        /// <param name="value">true to select the specified index; otherwise, false.</param>
		private void SetSelectedState( int rowIndex, bool value )
		{
			// Deselecting keeps _minSelectedIndex/_maxSelectedIndex as the tight bounds of the
			// selection. When the selection empties they reset to MAX/-1.
			if ( !value )
			{
				if ( _selectedRows.Count == 0 )
				{
					return ;
				}
				TreeTable.TableRow item = this.GetRow( rowIndex ) ;

				if ( ! _selectedRows.Contains( item ) )
				{
					return ;
				}

				_selectedRows.Remove( item ) ;

				if ( _selectedRows.Count == 0)
				{
					this._minSelectedIndex = MAX ;
					this._maxSelectedIndex = -1 ;
				}
				else
				{
					// Removing an end row walks inward to the next selected index. This costs at
					// most one IsSelected call per row in the old span.
					if ( rowIndex == _minSelectedIndex )
					{
						_minSelectedIndex += 1 ;
						while ( _minSelectedIndex <= _maxSelectedIndex )
						{
							if ( this.IsSelected( _minSelectedIndex ) )
							{
								break ;
							}
							_minSelectedIndex += 1 ;
						}
					}
					if ( rowIndex == _maxSelectedIndex )
					{
						_maxSelectedIndex -= 1 ;
						while ( _minSelectedIndex <= _maxSelectedIndex )
						{
							if ( this.IsSelected( _maxSelectedIndex ) )
							{
								break ;
							}
							_maxSelectedIndex -= 1 ;
						}
					}
				}
			}
			else
			{
				TreeTable.TableRow item = this.GetRow( rowIndex ) ;
				// Selecting a row that is already selected changes nothing and records no adjusted
				// span.
				if ( _selectedRows.Contains( item ) )
				{
					return ;
				}

				_selectedRows.Add( item ) ;
				_minSelectedIndex = Math.Min( _minSelectedIndex, rowIndex );
				_maxSelectedIndex = Math.Max( _maxSelectedIndex, rowIndex );
			}

			// The adjusted span grows only for rows whose state really changed.
			_firstAdjustedIndex = Math.Min( _firstAdjustedIndex, rowIndex );
			_lastAdjustedIndex = Math.Max( _lastAdjustedIndex, rowIndex );
		}

        /// <summary>
        /// Gets the default size of the control.
        /// </summary>
		protected override System.Drawing.Size DefaultSize
		{
			get
			{
				return new System.Drawing.Size( 260, 160 ) ;
			}
		}

        /// <summary>
        /// Raises the RightToLeft event.
        /// </summary>
        /// <param name="e">An EventArgs containing the event data</param>
        protected override void OnRightToLeftChanged( EventArgs e )
        {
            base.OnRightToLeftChanged( e );
            LayoutScrollBars();
        }

        private bool IsRightToLeft()
        {
            return RightToLeft == RightToLeft.Yes;
        }

		private void LayoutScrollBars()
		{
            // Layout needs the handle and both scroll bars. It runs again from SetBoundsCore and
            // ScaleCore once they exist.
            if ( _vScrollBar == null || _hScrollBar == null || !IsHandleCreated)
			{
				return ;
			}

            Size clientSize = this.ClientSize;
			
            _vScrollBar.SuspendLayout();
			_hScrollBar.SuspendLayout();
            if ( !IsRightToLeft() )
			{
                _hScrollBar.Location = new Point(0, clientSize.Height - HScrollBarHeight);
                _vScrollBar.Location = new Point(clientSize.Width - VScrollBarWidth, 0);
			}
            else
			{
                // In right-to-left layout the vertical bar moves to the left edge, and the
                // horizontal bar starts after it.
                _hScrollBar.Location = new Point(VScrollBarWidth, clientSize.Height - HScrollBarHeight);
                _vScrollBar.Location = new Point(0, 0);
			}
            // Widths are clamped at 0, so a control smaller than the bars does not produce
            // negative sizes.
            _hScrollBar.Width = Math.Max( 0, clientSize.Width-VScrollBarWidth ) ;
            _vScrollBar.Height = Math.Max( 0, clientSize.Height-HScrollBarHeight ) ;
			_vScrollBar.ResumeLayout();
			_hScrollBar.ResumeLayout();
		}

        /// <summary>
        /// This method performs the actual work of scaling the entire control.
        /// It is called from <see cref="ScaleControl"/> when scaling actually occurs.
        /// You may override this method to handle additional scaling requirements
        /// of your control. When overriding <see cref="ScaleCore"/>, you should first call base.ScaleCore so that
        /// the control can perform its internal scaling operations.
        /// base.ScaleCore will call subordinate <see cref="Control"/>s. To do your own
        /// scaling operations on the Control's subordinate controls, override <see cref="ScaleControl"/>.
        /// Subordinate controls will not be affected by the call to base.ScaleCore
        /// because they are not children of your control.
        /// </summary>
        protected override void ScaleCore(float dx, float dy)
        {
            base.ScaleCore(dx, dy);
            // The range is recomputed before the bars are laid out, because the visible height
            // depends on the new size.
            UpdateScroll();
            LayoutScrollBars();
        }

        /// <summary>
        /// This member overrides <see cref="ScrollableControl.SetBoundsCore"/>. It
        /// is called when the control bounds have changed
        /// </summary>
        protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
        {
            // call base class behavior first.
            base.SetBoundsCore(x, y, width, height, specified);
            // The base call has to run first, so ClientSize already reflects the new bounds when
            // the scroll range is recomputed.
            UpdateScroll();
            LayoutScrollBars();
        }

        /// <summary>
        /// Prints the grid on a graphics.
        /// </summary>
        /// <param name="pe">the event data for print page event</param>
        /// <param name="bounds">the grid bounds</param>
        public virtual void PrintGrid(System.Drawing.Printing.PrintPageEventArgs pe, RectangleF bounds)
        {
            // The grid is printed when there is at least one row or one column. The printing
            // context is always cleared afterwards, even if painting throws, so later screen
            // paints use the control's own geometry again.
            if ( 0 != RowCount || Columns.Count != 0 )
            {
                try
                {
                    InitPrintingContext(Rectangle.Round(bounds));
                    PaintGrid(pe.Graphics);
                }
                finally
                {
                    ResetPrintingContext();
                }
            }
        }

        /// <summary>
        /// Prints the columns header on a graphics.
        /// </summary>
        /// <param name="pe">the event data for print page event</param>
        /// <param name="bounds">the grid bounds</param>
        public virtual void PrintColumnsHeaders(System.Drawing.Printing.PrintPageEventArgs pe, RectangleF bounds)
        {
            if ( Columns.Count != 0 )
            {
                try
                {
                    InitPrintingContext(Rectangle.Round(bounds));
                    PaintColumnHeaders(pe.Graphics);
                }
                finally
                {
                    ResetPrintingContext();
                }
            }
        }

        /// <summary>
        /// Invalidates the specified region of the control and causes a paint
        /// message to be sent to the control if <code>CanInvalidate</code> is true.
        /// Sends a paint message to the control.
        /// </summary>
        /// <param name="rect">A <see cref="Rectangle"/> that represents the region to invalidate.</param>
        internal void InternalInvalidate(Rectangle rect)
        {
            if (CanInvalidate)
            {
                Invalidate(rect);
            }
        }

        /// <summary>
        /// Invalidates the entire surface of the control and causes the control to
        /// be redrawn if <code>CanInvalidate</code> is true.
        /// Invalidates the entire control, sending a paint request to the window even
        /// when ResizeRedraw is false.
        /// Invalidates the entire surface of the control and causes the control to
        /// be redrawn if <code>CanInvalidate</code> is true.
        /// </summary>
        internal void InternalInvalidate()
        {
            if (CanInvalidate)
            {
                this.Invalidate();
            }
        }

        /// <summary>
        /// Gets a value indicating whether a new paint message can be sent.
        /// </summary>
        private bool CanInvalidate
        {
            get
            {
                // _updating counts nested BeginUpdate calls. Paints are suppressed until it
                // returns to 0.
                return _updating == 0;
            }
        }

        /// <summary>
        /// Begins the update.
        /// </summary>
        public void BeginUpdate()
        {
            _updating++;
        }

        /// <summary>
        /// Ends the update.
        /// </summary>
        public void EndUpdate()
        {
            // Extra EndUpdate calls are ignored, so the counter never goes negative. The last
            // matching call repaints the control and its children in full.
            if (_updating > 0)
            {
                if (--_updating == 0)
                {
                    Invalidate(true);
                }
            }
        }

        /// <summary>
        /// Initializes the printing context
        /// </summary>
        /// <param name="clientRect"></param>
        private void InitPrintingContext(Rectangle clientRect)
        {
            _printingContext = new TreeTable.PrintingContext(clientRect);
        }

        /// <summary>
        /// Sets the printing context to null
        /// </summary>
        private void ResetPrintingContext()
        {
            _printingContext = null;
        }

        /// <summary>
        /// Gets a value indicating whether it is printing or not.
        /// </summary>
        /// <returns>true if it is printing; otherwise, false</returns>
        internal bool IsPrinting()
        {
            return (this._printingContext != null);
        }

        /// <summary>
        /// Invalidates the cell for the given row and column.
        /// </summary>
        /// <param name="rowIndex">Index of row</param>
        /// <param name="columnIndex">Index of column</param>
        public void InvalidateCell(int rowIndex, int columnIndex)
        {
			// These methods check CanInvalidate themselves because they call Invalidate directly,
			// not InternalInvalidate.
			if ( !CanInvalidate )
			{
				return ;
			}

            Rectangle r = GetCellBounds(rowIndex, columnIndex);
            // The cell rectangle is widened by one pixel, so the grid line drawn on its right and
            // bottom edges is repainted too.
            if (this.GridLineStyle != GridLineStyle.None)
            {
                r.Width += 1;
                r.Height += 1;
            }
            Invalidate(r);
        }

        /// <summary>
        /// Invalidates the column headers.
        /// </summary>
        public void InvalidateColumnHeaders()
        {
			if ( !CanInvalidate )
			{
				return ;
			}

            if ( VisibleColumnHeaderHeight != 0 )
            {
                Rectangle r = ClientRectangle;
                r.Height = VisibleColumnHeaderHeight;
                Invalidate(r);
            }
        }

        /// <summary>
        /// Invalidates the specified row.
        /// </summary>
        /// <param name="rowIndex">Index of row</param>
        public void InvalidateRow(int rowIndex)
        {
			if ( !CanInvalidate )
			{
				return ;
			}

            Rectangle r = GetRowBounds(rowIndex);
            r.Intersect(ClientRectangle);
            // Rows or columns scrolled completely out of view intersect to an empty rectangle and
            // are skipped.
            if (r.Width != 0 && r.Height != 0)
            {
                Invalidate(r);
            }
        }

        /// <summary>
        /// Invalidates the specified column.
        /// </summary>
        /// <param name="column">Column to be invalidated</param>
        public void InvalidateColumn(TableColumn column)
        {
			if ( !CanInvalidate )
			{
				return ;
			}

            int index = Columns.IndexOf(column);
            if (index != -1)
            {
                InvalidateColumn(index);
            }
        }

        /// <summary>
        /// Invalidates the specified column.
        /// </summary>
        /// <param name="columnIndex">Index of column</param>
        public void InvalidateColumn(int columnIndex)
        {
			if ( !CanInvalidate )
			{
				return ;
			}

            Rectangle r = GetColumnBounds(columnIndex);
            r.Intersect(ClientRectangle);
            if (r.Width != 0 && r.Height != 0)
            {
                Invalidate(r);
            }
        }

        /// <summary>
        /// Converts the current state of the control into an image
        /// </summary>
        /// <returns>An image that represents the state of the control.</returns>
        public System.Drawing.Image ToImage()
        {
            return ToImage(System.Drawing.Imaging.PixelFormat.Format32bppArgb);
        }

        /// <summary>
        /// Converts the current state of the control into an image by specifying the pixel format.
        /// </summary>
        /// <param name="format">pixel format of the image</param>
        /// <returns>An image that represents the state of the control.</returns>
        public virtual System.Drawing.Image ToImage(System.Drawing.Imaging.PixelFormat format)
        {
            if ( !this.IsHandleCreated )
            {
                // The handle is created first, so the layout and ClientSize used below are real.
                this.CreateControl();
            }

            // A zero-sized client area gives null, because a Bitmap cannot have a zero dimension.
            if ( this.ClientSize.Width == 0 || this.ClientSize.Height == 0 )
            {
                return null;
            }

            Image image = new Bitmap(this.ClientSize.Width, this.ClientSize.Height, format);
            Graphics graphics = Graphics.FromImage(image);
            PaintEventArgs evt = new PaintEventArgs(graphics, this.ClientRectangle);
            try
            {
                // Painting goes through the same OnPaintBackground/OnPaint path as on screen. The
                // scroll bars are child windows, so they are drawn separately at their own
                // locations on top.
                graphics.Clip = new Region(evt.ClipRectangle);

                this.OnPaintBackground(evt);
                this.OnPaint(evt);

                if ( _hScrollBar != null && GetFlag( FlagHScrollBarVisible ) )
                {
                    ScrollBarWrapper hScrollBar = new ScrollBarWrapper(this._hScrollBar);
                    try
                    {
                        hScrollBar.Paint(graphics, _hScrollBar.Location);
                    }
                    finally
                    {
                        if (hScrollBar != null)
                        {
                            ((IDisposable)hScrollBar).Dispose();
                        }
                    }
                }
				
                if ( _vScrollBar != null && GetFlag( FlagVScrollBarVisible ) )
                {
                    ScrollBarWrapper vScrollBar = new ScrollBarWrapper(this._vScrollBar);
                    try
                    {
                        vScrollBar.Paint(graphics, _vScrollBar.Location);
                    }
                    finally
                    {
                        if (vScrollBar != null)
                        {
                            ((IDisposable)vScrollBar).Dispose();
                        }
                    }
                }
            }
            finally
            {
                if (evt != null)
                {
                    ((IDisposable)evt).Dispose();
                }
            }

            // The caller owns the returned image and must dispose it.
            return image;
        }

        /// <summary>
        /// Raises the OnPaintBackground event
        /// </summary>
        /// <param name="pe"></param>
        protected override void OnPaintBackground(PaintEventArgs pe)
        {
            Image bkgImage = this.BackgroundImage;
            // In high contrast mode the background image is ignored and the plain background color
            // is used.
            if (bkgImage != null && !SystemInformation.HighContrast)
            {
                TextureBrush br = new TextureBrush(bkgImage, System.Drawing.Drawing2D.WrapMode.Tile);
                try
                {
                    System.Drawing.Drawing2D.Matrix m = br.Transform;
                    Rectangle r = this.DisplayRectangle;
                    m.Translate(r.X, r.Y);
                    // The texture moves with the scroll offsets, so the background scrolls with
                    // the cells. Example: tile width 64 and offset 100 give a shift of -36. In
                    // right-to-left layout the direction is mirrored.
                    float dx = IsRightToLeft() ? _horizontalOffset % bkgImage.Width : -_horizontalOffset % bkgImage.Width;
                    m.Translate(dx, -_verticalOffset % bkgImage.Height);
                    br.Transform = m;
                    pe.Graphics.FillRectangle(br, pe.ClipRectangle);
                }
                finally
                {
                    br.Dispose();
                }
            }
            else
            {
                Color backColor = this.BackgroundColor;
                Brush backBrush = backColor.IsSystemColor ? SystemBrushes.FromSystemColor(backColor) : new SolidBrush(backColor);
                try
                {
                    pe.Graphics.FillRectangle(backBrush, pe.ClipRectangle);
                }
                finally
                {
                    // System brushes are shared and must not be disposed. Only a brush created
                    // here is disposed.
                    if (!backColor.IsSystemColor)
                    {
                        backBrush.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Raises the OnPaint event
        /// </summary>
        /// <param name="pe"></param>
        protected override void OnPaint(PaintEventArgs pe)
        {
            Graphics g = pe.Graphics;
            this.PaintGrid(g);
            // Column headers are painted after the grid, so they stay on top of any cell content
            // drawn into the header band.
            this.PaintColumnHeaders(g);
            this.PaintRectangleBetweenScrollBars(g);
            base.OnPaint(pe);
        }

        /// <summary>
        /// Gets the client rectangle between the horizontal and the vertical scrollbars
        /// </summary>
        /// <returns>the client rectangle between the horizontal and the vertical scrollbars</returns>
        private Rectangle GetRectangleBetweenScrollBars()
        {
            int vWidth = this.VScrollBarWidth;
            int hHeight = this.HScrollBarHeight;
            // The corner square exists only when both scroll bars take space. In right-to-left
            // layout it sits at the bottom-left.
            if (vWidth != 0 && hHeight != 0)
            {
                Size distance = ClientSize;
                if ( !IsRightToLeft() )
                {
                    return new Rectangle(distance.Width - vWidth, distance.Height - hHeight, vWidth, hHeight);
                }
                else
                {
                    return new Rectangle(0, distance.Height - hHeight, vWidth, hHeight);
                }
            }
            else
            {
                return Rectangle.Empty;
            }
        }

        /// <summary>
        /// Paints the rectangle between the horizontal and the vertical scrollbars
        /// </summary>
        /// <param name="g">the drawing surface</param>
        private void PaintRectangleBetweenScrollBars(Graphics g)
        {
            Rectangle scrollSquare = this.GetRectangleBetweenScrollBars();
            if (!scrollSquare.IsEmpty)
            {
                g.FillRectangle(SystemBrushes.Control, scrollSquare);
            }
        }
	}
}

/*
 * Backs the program bank pane: clicking a program slot picks it (or picks the save target in write
 * mode), clicking a bank header shows that bank, and clicking a box header expands or collapses
 * it. Pressing and holding on any of these starts a drag with its own phase field (Idle, Pressed,
 * Moving), which moves a program to another slot or bank, reorders boxes, or moves a bank to
 * another box. Each drag follows the same order: MouseDown captures the mouse and starts the
 * shared hold timer. The timer callback switches Pressed to Moving and shows a ghost. MouseMove
 * tracks the drop target. Releasing the button drops capture, and LostMouseCapture commits the
 * move and unhooks the handlers.
 */
using ArcTraxEditor.Common.Base;
using ArcTraxEditor.Common.GuiBase;
using ArcTraxEditor.Impl.ViewModels.ProgramBank;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ArcTraxEditor.Impl.Views
{
	public partial class SynthProgramBankPane : UserControl
	{
		public SynthProgramBankPane()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Null when the DataContext is not this view model type; the two properties below read
		/// through it, so they need the DataContext to be set first.
		/// </summary>
		private SynthProgramBankPaneViewModel baseVm
		{
			get => DataContext as SynthProgramBankPaneViewModel;
		}

		private SynthProgramSelectionViewModel progSelVm
		{
			get => baseVm.ProgramSelectionViewModel;
		}

		private SynthBankSelectionViewModel bankSelVm
		{
			get => baseVm.BankSelectionViewModel;
		}

		/// <summary>
		/// One helper serves all three drag kinds; IsOperating allows only one gesture at a time,
		/// so a single timer is enough.
		/// </summary>
		private UiTouchHoldHelper holdHelper = new UiTouchHoldHelper(500);

		private bool IsWriteMode => progSelVm.IsWriteMode.Value;

		private void progsItemControl_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			// In write mode a double click is ignored and the panel stays open.
			if(IsWriteMode) return;
			baseVm.ClosePanel();
		}

		enum SlotMovePhase
		{
			Idle = 0,
			Pressed = 1,
			Moving = 2,
		}

		enum BoxMovePhase
		{
			Idle = 0,
			Pressed = 1,
			Moving = 2,
		}

		enum BookMovePhase
		{
			Idle = 0,
			Pressed = 1,
			Moving = 2,
		}

		private void progSlotGrid_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
		{
		}

		/// <summary>
		/// A phase above zero means Pressed or Moving, so any unfinished gesture blocks new presses
		/// on slots, boxes and banks.
		/// </summary>
		private bool IsOperating => boxMovePhase > 0 || slotMovePhase > 0 || bookMovePhase > 0;

		private int slotMovePhase = 0;
		private SynthProgramSlotEntry movingSlot = null;
		private string slotMovingRootBankPath;

		private void progSlotGrid_MouseDown(object sender, MouseButtonEventArgs e)
		{
			if(IsOperating) return;
			var slotEntry = UiHelper.GetDataContextAs<SynthProgramSlotEntry>(sender);
			bool isPressed = UiHelper.IsPrimaryButtonDown(e);

			// In write mode only a primary press picks the save target and no drag starts.
			// Otherwise any button selects the program, so a right click also selects it, but only
			// a primary press can begin a drag.
			if(IsWriteMode)
			{
				if(isPressed)
				{
					progSelVm.SelectSavingProgram(slotEntry.Index);
				}
			}
			else
			{
				progSelVm.SelectProgram(slotEntry.Index);

				if(isPressed)
				{
					StartProgSlotMove(sender, e);
				}
			}
		}

		private void SetProgSlotGhost(bool visible, string text)
		{
			progSlotGhostBorder.Visibility = UiHelper.BoolToVisibility(visible);
			progSlotGhostTextBlock.Text = text;
		}

		/// <summary>
		/// Centres the ghost on the pointer, since it is top-left aligned in its grid: a pointer at
		/// (100, 50) with the 160 by 24 ghost gives a left margin of 20 and a top margin of 38.
		/// </summary>
		private void UpdateProgSlotGhostPos(Point pos)
		{
			var b = progSlotGhostBorder;
			b.Margin = new Thickness(
				pos.X - b.Width/2.0, 
				pos.Y - b.Height/2.0, 
				0, 0);
		}

		private void StartProgSlotMove(object sender, MouseEventArgs e)
		{
			var slotEntry = UiHelper.GetDataContextAs<SynthProgramSlotEntry>(sender);
			slotMovePhase = (int)SlotMovePhase.Pressed;
			movingSlot = slotEntry;

			UpdateProgSlotGhostPos(UiHelper.GetPosition(e, programSelectionBaseGrid));

			(sender as UIElement).MouseMove += UiProg_MouseMove;
			(sender as UIElement).MouseUp += UiProg_MouseUp;
			(sender as UIElement).LostMouseCapture += UiProg_LostMouseCapture;
			(sender as UIElement).CaptureMouse();

			// If the button is released before the timer fires, LostMouseCapture has already reset
			// the phase to Idle, so the callback's phase check makes the late timer do nothing.
			holdHelper.StartHoldTimer(uiProg_OnHoldTimer);
		}

		private void uiProg_OnHoldTimer()
		{
			if(slotMovePhase == (int)SlotMovePhase.Pressed)
			{
				UiHelper.SetCursor(Cursors.Cross);

				// MouseDown already selected the pressed slot, so that program is the one copied;
				// SwapPasteProgram pastes it on drop.
				progSelVm.SwapCopyProgram();

				movingSlot.IsFloating.TurnOn();

				// Recorded at hold time because hovering bank headers during the drag changes the
				// shown bank.
				slotMovingRootBankPath = bankSelVm.ShownBankPath;

				SetProgSlotGhost(true, movingSlot.DisplayName);

				slotMovePhase = (int)SlotMovePhase.Moving;
			}

		}

		private void UiProg_MouseMove(object sender, MouseEventArgs e)
		{
			if(slotMovePhase == (int)SlotMovePhase.Pressed)
			{
				// Leaving the element before the hold fires releases capture, which ends the
				// gesture through LostMouseCapture without moving anything.
				if(!UiHelper.IsPointerInCaptureOwner(sender, e))
				{
					(sender as UIElement).ReleaseMouseCapture();
				}
			}

			if(slotMovePhase == (int)SlotMovePhase.Moving)
			{
				UpdateProgSlotGhostPos(UiHelper.GetPosition(e, programSelectionBaseGrid));
			}

			if(slotMovePhase == (int)SlotMovePhase.Moving)
			{
				// Hovering a bank header while dragging switches the shown bank, letting the
				// program be dropped into a slot of another bank.
				var tagItem = UiHelper.FindTaggedElementUnderPointer(e, bankSelItemsControl, "tagBankHeader");

				if(tagItem != null)
				{
					var bd = (tagItem.DataContext as BankBookEntry);
					bankSelVm.SelectBank(bd.BankPath);
					// The floating mark stays on only while the origin bank is shown, the only
					// bank where the moved slot is listed.
					movingSlot.IsFloating.Value = bankSelVm.ShownBankPath == slotMovingRootBankPath;
				}
			}
		}

		/// <summary>
		/// All drop handling lives in LostMouseCapture, so a release only gives up capture; the
		/// same path also runs when capture is lost for any other reason.
		/// </summary>
		private void UiProg_MouseUp(object sender, MouseButtonEventArgs e)
		{
			(sender as UIElement).ReleaseMouseCapture();
		}

		private void UiProg_LostMouseCapture(object sender, MouseEventArgs e)
		{
			if(slotMovePhase == (int)SlotMovePhase.Moving)
			{
				var tagItem = UiHelper.FindTaggedElementUnderPointer(e, programSelectionBaseGrid, "tagProgSlotGrid");
				if(tagItem != null)
				{
					var sd = (tagItem.DataContext as SynthProgramSlotEntry);
					// A drop on the original slot in the original bank changes nothing. Slot 3 of
					// bank A dropped on slot 3 of bank B still pastes, because the bank differs.
					if(sd.Index != movingSlot.Index || bankSelVm.ShownBankPath != slotMovingRootBankPath)
					{
						progSelVm.SelectProgram(sd.Index);
						progSelVm.SwapPasteProgram();
					}
				}
			}

			// Cleanup runs whether or not a drag happened. Handlers come off the same sender so a
			// later press does not attach them twice.
			movingSlot.IsFloating.TurnOff();
			SetProgSlotGhost(false, "");
			UiHelper.SetCursor(Cursors.Arrow);
			slotMovePhase = (int)SlotMovePhase.Idle;
			(sender as UIElement).MouseMove -= UiProg_MouseMove;
			(sender as UIElement).MouseUp -= UiProg_MouseUp;
			(sender as UIElement).LostMouseCapture -= UiProg_LostMouseCapture;
		}

		private BankBoxEntry menuTargetBankBoxEntry = null;

		private void boxHeaderBar_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
		{
			menuTargetBankBoxEntry = UiHelper.GetDataContextAs<BankBoxEntry>(sender);
		}

		private void bankBoxMenu_Opened(object sender, RoutedEventArgs e)
		{
			var m = sender as ContextMenu;
			var bd = menuTargetBankBoxEntry;
			// The target is kept on the menu's Tag so Closed decrements the entry whose count was
			// raised, even if another right click changes the field before the menu closes.
			m.Tag = bd;
			bd.IncMenuCount();
		}

		private void bankBoxMenu_Closed(object sender, RoutedEventArgs e)
		{
			var m = sender as ContextMenu;
			var bd = m.Tag as BankBoxEntry;
			bd.DecMenuCount();
		}

		private BankBookEntry menuTargetBankBookEntry;

		private void bankHeader_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
		{
			menuTargetBankBookEntry = UiHelper.GetDataContextAs<BankBookEntry>(sender);
		}

		private void bankMenu_Opened(object sender, RoutedEventArgs e)
		{
			Utils.Confirm(menuTargetBankBookEntry != null);
			var m = sender as ContextMenu;
			var bd = menuTargetBankBookEntry;
			m.Tag = bd;
			bd.IncMenuCount();
		}

		private void bankMenu_Closed(object sender, RoutedEventArgs e)
		{
			var m = sender as ContextMenu;
			var bd = m.Tag as BankBookEntry;
			bd.DecMenuCount();
		}

		private int boxMovePhase = 0;
		private BankBoxEntry movingBox = null;
		private int boxDstIndex = -1;
		private int bookMovePhase = 0;
		private BankBookEntry movingBook = null;
		private BankBoxEntry bookDstBox = null;
		private int bookDstIndex = -1;

		private void SetBoxHeaderBarGhost(bool visible, string text)
		{
			boxHeaderBarGhost.Visibility = UiHelper.BoolToVisibility(visible);
			boxHeaderBarGhostTextBlock.Text = text;
		}

		private void UpdateBoxHeaderBarGhostPos(Point pos)
		{
			var b = boxHeaderBarGhost;
			b.Margin = new Thickness(
				pos.X - b.Width / 2,
				pos.Y - b.Height / 2,
				0, 0);
			
			// The expand symbol is shown only when the box has banks, matching the real header.
			boxHeaderBarGhost_ExpandSymbol.Visibility = UiHelper.BoolToVisibility(movingBox.HasElements);
		}

		private void boxHeaderBar_MouseDown(object sender, MouseButtonEventArgs e)
		{
			if(IsOperating) return;
			if(UiHelper.IsPrimaryButtonDown(e))
			{
				var bankBoxEntry = UiHelper.GetDataContextAs<BankBoxEntry>(sender);
				if(bankBoxEntry.HasElements)
				{
					// The toggle runs on every primary press, even one that turns into a drag; the
					// hold callback then collapses the box.
					bankBoxEntry.IsExpanded.ToggleValue();
				}
				StartBankBoxMove(sender, e);
			}
		}

		private void StartBankBoxMove(object sender, MouseButtonEventArgs e)
		{
			var bankBoxEntry = UiHelper.GetDataContextAs<BankBoxEntry>(sender);
			boxMovePhase = (int)BoxMovePhase.Pressed;
			movingBox = bankBoxEntry;

			UpdateBoxHeaderBarGhostPos(UiHelper.GetPosition(e, bankSelScrollViewerContentGrid));

			(sender as UIElement).MouseMove += UiBox_MouseMove;
			(sender as UIElement).MouseUp += UiBox_MouseUp;
			(sender as UIElement).LostMouseCapture += UiBox_LostMouseCapture;
			(sender as UIElement).CaptureMouse();

			holdHelper.StartHoldTimer(boxHeaderBar_OnHoldTimer);
		}

		private void boxHeaderBar_OnHoldTimer()
		{
			if(boxMovePhase == (int)BoxMovePhase.Pressed)
			{
				// The destination starts at the box's own index, so releasing without hovering
				// another header leaves the order unchanged.
				boxDstIndex = movingBox.Index;
				movingBox.IsExpanded.TurnOff();
				movingBox.IsFloating.TurnOn();
				SetBoxHeaderBarGhost(true, movingBox.BoxName);
				boxMovePhase = (int)BoxMovePhase.Moving;
			}
		}

		private void UiBox_MouseMove(object sender, MouseEventArgs e)
		{
			if(boxMovePhase == (int)BoxMovePhase.Pressed)
			{
				if(!UiHelper.IsPointerInCaptureOwner(sender, e))
				{
					(sender as UIElement).ReleaseMouseCapture();
					boxMovePhase = (int)BoxMovePhase.Idle;
				}
			}

			if(boxMovePhase == (int)BoxMovePhase.Moving)
			{
				var tagItem = UiHelper.FindTaggedElementUnderPointer(e, bankSelItemsControl, "tagBoxHeaderBar");
				if(tagItem != null)
				{
					var box = UiHelper.GetDataContextAs<BankBoxEntry>(tagItem);

					if(box == movingBox)
					{
						bankSelVm.UpdateBoxInsertionLine(null, false);
						boxDstIndex = movingBox.Index;
					}
					else
					{
						var pos = UiHelper.GetPosition(e, tagItem);
						var hnf = tagItem.ActualHeight;
						// The upper half of a header inserts before that box and the lower half
						// after it. With a header 24 high over box 2, a pointer at y 10 gives 2
						// and y 15 gives 3. Dragging box 1 onto the lower half of box 0 gives 1,
						// its own index, so no reorder happens.
						if(pos.Y < hnf/2)
						{
							bankSelVm.UpdateBoxInsertionLine(box, true);
							boxDstIndex = box.Index;
						}
						else
						{
							bankSelVm.UpdateBoxInsertionLine(box, false);
							boxDstIndex = box.Index + 1;
						}
					}
				}

				UpdateBoxHeaderBarGhostPos(UiHelper.GetPosition(e, bankSelScrollViewerContentGrid));
			}
		}

		private void UiBox_MouseUp(object sender, MouseButtonEventArgs e)
		{
			(sender as UIElement).ReleaseMouseCapture();
		}

		private void UiBox_LostMouseCapture(object sender, MouseEventArgs e)
		{
			if(boxMovePhase == (int)BoxMovePhase.Moving)
			{
				if(movingBox.Index != boxDstIndex)
				{
					bankSelVm.ChangeBankBoxOrder(movingBox.Index, boxDstIndex);
				}
			}
			
			// Runs on every release, so the insertion line also clears when the hold never fired.
			bankSelVm.UpdateBoxInsertionLine(null, false);
			movingBox.IsFloating.TurnOff();
			SetBoxHeaderBarGhost(false, "");
			boxMovePhase = (int)BoxMovePhase.Idle;
			(sender as UIElement).MouseMove -= UiBox_MouseMove;
			(sender as UIElement).MouseUp -= UiBox_MouseUp;
			(sender as UIElement).LostMouseCapture -= UiBox_LostMouseCapture;
		}

		private void SetBankBookGhost(bool visible, string text)
		{
			bankBookGhost.Visibility = UiHelper.BoolToVisibility(visible);
			bankBookGhostTextBlock.Text = text;
		}

		private void UpdateBankBookGhostPos(Point pos)
		{
			var b = bankBookGhost;
			b.Margin = new Thickness(
				pos.X - b.Width / 2,
				pos.Y - b.Height / 2,
				0, 0);
		}

		private void bankHeader_MouseDown(object sender, MouseButtonEventArgs e)
		{
			if(IsOperating) return;
			if(UiHelper.IsPrimaryButtonDown(e))
			{
				var bankBookEntry = UiHelper.GetDataContextAs<BankBookEntry>(sender);
				bankSelVm.SelectBank(bankBookEntry.BankPath);
				StartBankBookMove(sender, e);
			}
		}

		private void StartBankBookMove(object sender, MouseEventArgs e)
		{
			var bankBookEntry = UiHelper.GetDataContextAs<BankBookEntry>(sender);
			bookMovePhase = (int)BookMovePhase.Pressed;
			movingBook = bankBookEntry;

			UpdateBankBookGhostPos(UiHelper.GetPosition(e, bankSelScrollViewerContentGrid));

			(sender as UIElement).MouseMove += UiBank_MouseMove;
			(sender as UIElement).MouseUp += UiBank_MouseUp;
			(sender as UIElement).LostMouseCapture += UiBank_LostMouseCapture;
			(sender as UIElement).CaptureMouse();

			holdHelper.StartHoldTimer(bankHeader_OnHoldTimer);
		}

		private void bankHeader_OnHoldTimer()
		{
			if(bookMovePhase == (int)BookMovePhase.Pressed)
			{
				// The destination starts at the bank's own place, so a drop without hovering
				// another target is a no-op.
				bookDstBox = movingBook.Box;
				bookDstIndex = movingBook.Index;
				movingBook.IsFloating.TurnOn();
				SetBankBookGhost(true, movingBook.Name);
				bookMovePhase = (int)BookMovePhase.Moving;
			}
		}

		private void UiBank_MouseMove(object sender, MouseEventArgs e)
		{
			if(bookMovePhase == (int)BookMovePhase.Pressed)
			{
				if(!UiHelper.IsPointerInCaptureOwner(sender, e))
				{
					(sender as UIElement).ReleaseMouseCapture();
				}
			}

			if(bookMovePhase == (int)BookMovePhase.Moving)
			{
				var tagItem = UiHelper.FindTaggedElementUnderPointer(e, bankSelItemsControl, "tagBankHeader");

				if(tagItem != null)
				{
					var bookEntry = tagItem.DataContext as BankBookEntry;

					// Hovering the dragged bank itself resets the destination to its own index, so
					// dropping there does nothing.
					if(bookEntry == movingBook)
					{
						bankSelVm.UpdateBankInsertionLine(null);
						bookDstIndex = bookEntry.Index;
					}
					else
					{ 
						var pos = UiHelper.GetPosition(e, tagItem);
						var hnf = tagItem.ActualHeight;
						if(pos.Y < hnf/2)
						{
							bankSelVm.UpdateBankInsertionLine(bookEntry, true);
							bookDstIndex = bookEntry.Index;
						}
						else
						{
							bankSelVm.UpdateBankInsertionLine(bookEntry, false);
							bookDstIndex = bookEntry.Index + 1;
						}
					}
					
					// The destination box follows the hovered bank, so hovering a bank in another
					// box moves the bank into that box at the computed index.
					bookDstBox = bookEntry.Box;
				}

				// Hovering a box header targets the end of that box. The line is drawn under its
				// last bank when the box is expanded and has banks, and on the header otherwise.
				// The index is the bank count, for example 4 for a box with four banks.
				var boxTagItem = UiHelper.FindTaggedElementUnderPointer(e, bankSelItemsControl, "tagBoxHeaderBar");
				if(boxTagItem != null)
				{
					var box = boxTagItem.DataContext as BankBoxEntry;
					if(box.HasElements && box.IsExpanded.Value)
					{
						var last = box.BankBookEntries.Last();
						bankSelVm.UpdateBankInsertionLine(last, false);
					}
					else
					{
						bankSelVm.UpdateBankInsertionLine(box);
					}
					bookDstBox = box;
					bookDstIndex = box.BankBookEntries.Count();
				} 

				UpdateBankBookGhostPos(UiHelper.GetPosition(e, bankSelScrollViewerContentGrid));
			}
		}

		private void UiBank_MouseUp(object sender, MouseButtonEventArgs e)
		{
			(sender as UIElement).ReleaseMouseCapture();
		}

		private void UiBank_LostMouseCapture(object sender, MouseEventArgs e)
		{
			if(bookMovePhase == (int)BookMovePhase.Moving)
			{
				// MoveBank runs only if the box or the index changed.
				if(movingBook.Box != bookDstBox || movingBook.Index != bookDstIndex)
				{
					bankSelVm.MoveBank(movingBook, bookDstBox, bookDstIndex);
				}
			} 

			bookMovePhase = (int)BookMovePhase.Idle;
			bankSelVm.UpdateBankInsertionLine(null);

			movingBook.IsFloating.TurnOff();
			SetBankBookGhost(false, "");
			(sender as UIElement).MouseMove -= UiBank_MouseMove;
			(sender as UIElement).MouseUp -= UiBank_MouseUp;
			(sender as UIElement).LostMouseCapture -= UiBank_LostMouseCapture;
		}

		public void Connect()
		{

		}

		public void Disconnect()
		{

		}

		private async void textBoxOverlay_MouseDown(object sender, MouseButtonEventArgs e)
		{
			FloatingTextInputDialog pop = new FloatingTextInputDialog();

			// The transparent overlay takes the click over the name box, so it is edited through
			// the dialog; the program is saved only when the dialog reports true.
			bool b = await pop.GetUserInputText(progNameTextBox);
			if(b)
			{
				progSelVm.SaveProgramCommand.Execute(null);
			}
		}

		/// <summary>
		/// Outside write mode the right-button release is left unhandled and bubbles up as usual.
		/// </summary>
		private void mainGrid_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
		{
			// 親枠に伝達しないように
			if(IsWriteMode)
			{
				e.Handled = true;
			}
		}
	}
}

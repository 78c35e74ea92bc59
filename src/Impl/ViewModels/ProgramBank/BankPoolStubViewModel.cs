/*
 * Defines the entries of the bank browser. The first two classes hold only fixed names and open or
 * expanded flags. The other two wrap a BankBox and its BankBooks. Each BankBoxEntry creates one
 * BankBookEntry per book, passing itself as Box and a zero-based index, so every book entry can
 * reach its box. Both wrapping entry types count open context menus and expose that count as the
 * IsMenuTarget flag.
 */
using System;
using System.Linq;
using ArcTraxEditor.Impl.Models;
using ArcTraxEditor.Impl.Models.ParameterEditor;
using System.Windows;
using ArcTraxEditor.Common.ModelBase;
using ArcTraxEditor.Impl.Models.ProgramBank;
using ArcTraxEditor.Common.Base;

namespace ArcTraxEditor.Impl.ViewModels.ProgramBank
{
	/// <summary>
	/// ブックエントリー スタブ
	/// </summary>
	internal class BankBookEntryStub
	{
		public BankBookEntryStub( string name ) { this.Name = name; }
		public object Owner { get; }
		public string Name { get; }
		public PBoolean IsOpen { get; } = new PBoolean( false );
	}

	/// <summary>
	/// ボックスエントリー スタブ
	/// </summary>
	internal class BankBoxEntryStub
	{
		public BankBoxEntryStub( string boxName, BankBookEntryStub[] books )
		{
			this.BoxName = boxName;
			this.BankBookEntries = books;
		}
		public object Owner { get; }
		public string BoxName { get; }
		public BankBookEntryStub[] BankBookEntries { get; }
		public PBoolean IsExpanded { get; } = new PBoolean( false );
		public PBoolean IsMenuTarget { get; } = new PBoolean( false );
	}

	/// <summary>
	/// ブック エントリー ビューモデル
	/// </summary>
	internal class BankBookEntry
	{
		private BankBook book;
		public object Owner { get; }
		/// <summary>
		/// Name, BankId and BankPath are read from the wrapped book on every access, so they follow
		/// that book's current values.
		/// </summary>
		public string Name => book.Name;
		public string BankId => book.BankId;
		public string BankPath => book.BankPath;
		public int Index { get; }
		public BankBoxEntry Box { get; }
		public PBoolean IsCurrent { get; } = new PBoolean( false );
		public PBoolean IsOpen { get; } = new PBoolean( false );
		public PBoolean IsMenuTarget { get; } = new PBoolean( false );
		public PBoolean UpperInsertLineVisible { get; } = new PBoolean( false );
		public PBoolean LowerInsertLineVisible { get; } = new PBoolean( false );
		public PBoolean IsFloating { get; } = new PBoolean( false );

		/// <summary>
		/// Counts the menus currently targeting this entry. For example, Inc, Inc, Dec leaves 1 and
		/// the flag stays true. Extra Dec calls clamp at 0, so the next Inc gives 1 and true again.
		/// </summary>
		private int menuCount = 0;
		public void IncMenuCount()
		{
			this.IsMenuTarget.Value = (++menuCount) > 0;
		}

		public void DecMenuCount()
		{
			if( (--menuCount) < 0 ) menuCount = 0;
			this.IsMenuTarget.Value = menuCount > 0;
		}

		public BankBookEntry( object owner, BankBook book, BankBoxEntry box, int index )
		{
			this.Owner = owner;
			this.book = book;
			this.Box = box;
			this.Index = index;
		}
	}

	/// <summary>
	/// ボックス エントリー ビューモデル
	/// </summary>
	internal class BankBoxEntry
	{
		public object Owner { get; }
		public string BoxName { get; }
		public BankBookEntry[] BankBookEntries { get; }
		public PBoolean IsCurrent { get; } = new PBoolean( false );
		public PBoolean IsExpanded { get; } = new PBoolean( false );
		public PBoolean IsMenuTarget { get; } = new PBoolean( false );
		public PBoolean UpperInsertLineVisible { get; } = new PBoolean( false );
		public PBoolean LowerInsertLineVisible { get; } = new PBoolean( false );
		public PBoolean BankInsertLineVisible { get; } = new PBoolean( false );
		public PBoolean IsFloating { get; } = new PBoolean( false );
		public int Index { get; }
		/// <summary>
		/// A box with an empty BankBooks sequence gives false.
		/// </summary>
		public bool HasElements => this.BankBookEntries.Length > 0;

		private int menuCount = 0;
		public void IncMenuCount()
		{
			this.IsMenuTarget.Value = (++menuCount) > 0;
		}

		public void DecMenuCount()
		{
			if( (--menuCount) < 0 ) menuCount = 0;
			this.IsMenuTarget.Value = menuCount > 0;
		}

		public BankBoxEntry( object owner, BankBox box, int index )
		{
			this.Owner = owner;
			this.BoxName = box.BoxName;
			this.Index = index;
			// The lambda captures idx and increments it, and ToArray runs the selection
			// immediately, so books get indices 0, 1, 2 and so on in the box's order. Each book
			// entry receives this box while the box's own BankBookEntries is still unassigned.
			var idx = 0;
			this.BankBookEntries = box.BankBooks.Select<BankBook, BankBookEntry>( book =>
				new BankBookEntry( owner, book, this, idx++ ) ).ToArray();
		}
	}
}

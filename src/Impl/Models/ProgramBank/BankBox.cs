/*
 * Keeps an ordered list of bank books under one box name and supports reordering, insertion and
 * renaming. Renaming the box rewrites each book's bank path to point at the new box.
 */
using System.Collections.Generic;
using System.Linq;
using ArcTraxEditor.Common.Base;

namespace ArcTraxEditor.Impl.Models.ProgramBank
{
    internal class BankBox
    {
        public string BoxName { get; private set; }
        public List<BankBook> BankBooks { get; }

        public BankBox(string boxName, IEnumerable<BankBook> bankBooks)
        {
            BoxName = boxName;
            BankBooks = bankBooks.ToList();
        }

        public void ChangeOrderOfBankBook(BankBook book, int bookNewIndex)
        {
            var i = BankBooks.IndexOf(book);
            BankBooks.Remove(book);
            // bookNewIndex counts positions in the list before removal, so a forward move shifts
            // by one. In [A,B,C,D], moving A to 3 gives k=2 and [B,C,A,D], while moving D to 1
            // gives k=1 and [A,D,B,C].
            var k = (bookNewIndex < i) ? bookNewIndex : bookNewIndex - 1;
            BankBooks.Insert(k, book);
        }

        public void ChangeBoxName(string newBoxName)
        {
            BoxName = newBoxName;
            BankBooks.Iter(book => book.ChangeOwnerBox(newBoxName));
        }

        public void AddBook(BankBook book)
        {
            BankBooks.Add(book);
        }

        public void RemoveBook(BankBook book)
        {
            BankBooks.Remove(book);
        }

        public void InsertBook(BankBook book, int index)
        {
            // An index at or past the end appends the book instead of throwing.
            if (index < BankBooks.Count)
            {
                BankBooks.Insert(index, book);
            }
            else
            {
                BankBooks.Add(book);
            }
        }
    }

}

using ArcTraxEditor.Common.Base;
using ArcTraxEditor.Impl.AppGlobal;
using ArcTraxEditor.Impl.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace ArcTraxEditor.Impl.Views.Panes
{
}

using ArcTraxEditor.Taltavio;
using ArcTraxEditor.Common.ModelBase;
using ArcTraxEditor.Impl.AppGlobal;
using ArcTraxEditor.Impl.ViewModels;
using ArcTraxEditor.Impl.Views.Panes;
using ArcTraxEditor.RootComWrapper;
using System.Windows;

namespace ArcTraxEditor
{
}

using ArcTraxEditor.Impl.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace ArcTraxEditor.Impl.Views.Pc
{
}

/*
 * Code-behind whose constructor only builds the XAML-defined visual tree via InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using Core.Models;
using Newtonsoft.Json;

namespace SMAP_Developer_Ver2.ViewComponent;

public partial class SwipeAction
{
    public SwipeAction()
    {
        InitializeComponent();
    }
}

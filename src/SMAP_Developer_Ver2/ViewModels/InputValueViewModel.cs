/*
 * Exposes an observable Device list for binding; the constructor sets it to an empty collection,
 * and replacing it raises change notification.
 */
using System.Collections.ObjectModel;
using Core.Models;

namespace SMAP_Developer_Ver2.ViewModels
{
    public class InputValueViewModel : ViewModelBase
    {
        public InputValueViewModel()
        {
            ListDevices = new ObservableCollection<Device>();
        }

        private ObservableCollection<Device> _listDevices;
        public ObservableCollection<Device> ListDevices
        {
            get => _listDevices;
            set => SetProperty(ref _listDevices, value);
        }
    }
}

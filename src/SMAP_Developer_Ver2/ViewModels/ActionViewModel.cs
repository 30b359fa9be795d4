/*
 * Wraps a workflow action for data binding, exposing its workflow's global variables and a
 * fixed-size set of per-field flags saying whether each field holds a variable. Flags are read and
 * written by index, and changes raise property-change notifications so bound views refresh.
 */
using Core.Workflow.JsonDefinition;
using Core.Workflow.Models;
using Newtonsoft.Json.Linq;
using SMAP_Developer_Ver2.Helpers;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;

namespace SMAP_Developer_Ver2.ViewModels
{
    public class ActionViewModel : INotifyPropertyChanged
    {
        private BaseAction _action;
        private ObservableCollection<GlobalVariables> _globalVariables;
        /// <summary>
        /// One flag per field, sized by the constructor's fieldCount, so an index outside 0 to
        /// fieldCount-1 throws IndexOutOfRangeException.
        /// </summary>
        private bool[] _fieldIsVariable;

        public BaseAction Action => _action;

        public ObservableCollection<GlobalVariables> GlobalVariables
        {
            get => _globalVariables;
            set
            {
                _globalVariables = value;
                OnPropertyChanged(nameof(GlobalVariables));
            }
        }

        public bool GetFieldIsVariable(int index) => _fieldIsVariable[index];

        public void SetFieldIsVariable(int index, bool value)
        {
            if (_fieldIsVariable[index] != value)
            {
                _fieldIsVariable[index] = value;
                // Raised only on a real change, with an indexer-style name: setting index 2
                // notifies "FieldIsVariable[2]".
                OnPropertyChanged($"FieldIsVariable[{index}]");
            }
        }

        public ActionViewModel(BaseAction action, int fieldCount)
        {
            _action = action;
            _fieldIsVariable = new bool[fieldCount];

            // Without a workflow model, GlobalVariables stays null.
            if (action.WorkflowModel != null)
            {
                GlobalVariables = action.WorkflowModel.GlobalVariables;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

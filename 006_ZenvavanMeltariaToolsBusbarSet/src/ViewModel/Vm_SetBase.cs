/*
 * Holds the state shared by every set view model: the selectable Items, the SetType, and two
 * amperage lists, each with a selected value. Properties with backing fields go through MVVM
 * Light's Set, so bindings are told of changes. SetType and IsIgnoreTypeBusbar raise no
 * notification.
 */
using System.Collections.Generic;
using Zenvavan.Meltaria.Tools.BusbarSet.Model;
using Zenvavan.Meltaria.Tools.BusbarSet.Properties;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Autodesk.Revit.DB;
using Zenvavan.Service;

namespace Zenvavan.Meltaria.Tools.BusbarSet.ViewModel
{
    public abstract class Vm_SetBase : ViewModelBase
    {
        
        private IEnumerable<Item> items;

        private IEnumerable<double> amperageIns;

        private double selAmpIn;

        private IEnumerable<double> amperageOns;

        private double selAmpOn;


        /// <summary>
        /// Implemented further down the hierarchy. Its int argument is a BusbarType cast to int, as
        /// AppDockingBlockSpec passes it.
        /// </summary>
        public abstract RelayCommand<int> SelectCommand { get; }




        public IEnumerable<Item> Items
        {
            get => items;
            // Set raises PropertyChanged only when the new value differs. For a list, that means a
            // different reference, not different contents.
            set => Set(ref items, value);
        }

        public SetType SetType { get; set; }

        public IEnumerable<double> AmperageIns
        {
            get => amperageIns;
            set => Set(ref amperageIns, value);
        }

        public double SelAmpIn
        {
            get => selAmpIn;
            set => Set(ref selAmpIn, value);
        }

        public IEnumerable<double> AmperageOns
        {
            get => amperageOns;
            set => Set(ref amperageOns, value);
        }

        public double SelAmpOn
        {
            get => selAmpOn;
            set => Set(ref selAmpOn, value);
        }
        /// <summary>
        /// When true, Vm_SetBase68.IsLineNonCorrect returns false at once and skips the line
        /// lookup.
        /// </summary>
        internal bool IsIgnoreTypeBusbar { get; set; }
    }
}

/*
 * Backs the guest and buyer details dialog. The constructor fills the ID-type choices and, when
 * given existing GuestData, copies its buyer fields and note into backing fields. Bound properties
 * then edit those fields and raise change notifications, including one for IsValid on each
 * required field. The Ok, Cancel and Clear commands only record a DialogAction in AcceptResult,
 * and Ok is enabled only while IsValid holds. Once the dialog has closed, callers read
 * AcceptResult and call ToGuestData to build a fresh GuestData from the current values.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Resto.Front.Api.MivoFen.Resources;
using Resto.Front.Api.MivoFen.Services;
using Resto.Front.Api.MivoFen.Services.ChequeRequestFactory;
using Resto.Front.Api.MivoFen.Services.GuestInfo;
using Resto.Front.Api.MivoFen.Services.GARSADEXFiscalApi.DTO.Invoice;

namespace Resto.Front.Api.MivoFen.UI.GuestInfoWindow
{
    internal class GuestInfoViewModel : INotifyPropertyChanged
    {
        private string _selectedIdType;
        private string _clientNumber;
        private string _name;
        private string _address;
        private string _city;
        /// <summary>
        /// Country starts as "MNE" both when no existing data is given and when the existing buyer
        /// has no country.
        /// </summary>
        private string _country = "MNE";
        private string _tic;
        private string _note;

        /// <summary>
        /// Stays Cancel until a command runs, so a window closed without any button reports Cancel.
        /// </summary>
        public DialogAction AcceptResult { get; private set; } = DialogAction.Cancel;

        public GuestInfoViewModel(GuestData existing = null)
        {
            // Value is the ByerIdTypes code that ends up in Buyer.IdType, and Display is the
            // localized label shown for it.
            IdTypes = new List<IdTypeItem>
            {
                new IdTypeItem(ByerIdTypes.Tin, Language.IdTypeTin),
                new IdTypeItem(ByerIdTypes.Id, Language.IdTypeId),
                new IdTypeItem(ByerIdTypes.Pass, Language.IdTypePass),
                new IdTypeItem(ByerIdTypes.VAT, Language.IdTypeVat),
                new IdTypeItem(ByerIdTypes.Tax, Language.IdTypeTax),
                new IdTypeItem(ByerIdTypes.Soc, Language.IdTypeSoc)
            };

            if (existing != null)
            {
                // Buyer may be null. The null-conditional reads then leave every buyer field null
                // except Country, which falls back to "MNE", while the note is still taken from
                // existing.
                var buyer = existing.Buyer;
                _selectedIdType = buyer?.IdType;
                _clientNumber   = buyer?.IdNumber;
                _name           = buyer?.Name;
                _address        = buyer?.Address;
                _city           = buyer?.City;
                _country        = (buyer?.Country) ?? "MNE";
                _tic            = buyer?.Tic;
                _note           = existing.Note;
            }

            // Because Ok has a predicate, its CanExecuteChanged is tied to
            // CommandManager.RequerySuggested, so WPF re-evaluates IsValid on its requery passes.
            // Cancel and Clear have no predicate and are always enabled. None of the commands
            // closes the window.
            OkCommand = new RelayCommand(_ => { AcceptResult = DialogAction.Save;  }, _ => IsValid);
            CancelCommand = new RelayCommand(_ => { AcceptResult = DialogAction.Cancel; });
            ClearCommand = new RelayCommand(_ => { AcceptResult = DialogAction.Clear; });
        }

        #region Labels

        public string LabelWindowTitle => Language.GuestInfoWindowTitle;
        public string LabelIdType => Language.GuestInfoIdType;
        public string LabelClientNumber => Language.GuestInfoClientNumber;
        public string LabelName => Language.GuestInfoName;
        public string LabelAddress => Language.GuestInfoAddress;
        public string LabelCity => Language.GuestInfoCity;
        public string LabelCountry => Language.GuestInfoCountry;
        public string LabelTic => Language.GuestInfoTic;
        public string LabelNote => Language.GuestInfoNote;
        public string LabelBtnOk => Language.GuestInfoBtnOk;
        public string LabelBtnCancel => Language.GuestInfoBtnCancel;
        public string LabelBtnClear => Language.GuestInfoBtnClear;

        #endregion

        public IReadOnlyList<IdTypeItem> IdTypes { get; }

        /// <summary>
        /// Six fields are required: ID type, client number, name, address, city and country. Tic
        /// and Note are optional. A whitespace-only value counts as empty, so Name = "  " makes
        /// this false and disables Ok.
        /// </summary>
        public bool IsValid =>
            !string.IsNullOrWhiteSpace(_selectedIdType) &&
            !string.IsNullOrWhiteSpace(_clientNumber) &&
            !string.IsNullOrWhiteSpace(_name) &&
            !string.IsNullOrWhiteSpace(_address) &&
            !string.IsNullOrWhiteSpace(_city) &&
            !string.IsNullOrWhiteSpace(_country);

        public string SelectedIdType
        {
            get => _selectedIdType;
            // IsValid is raised as well so that anything bound to it refreshes when a required
            // field changes.
            set { _selectedIdType = value; OnPropertyChanged(); OnPropertyChanged(nameof(IsValid)); }
        }

        public string ClientNumber
        {
            get => _clientNumber;
            set { _clientNumber = value; OnPropertyChanged(); OnPropertyChanged(nameof(IsValid)); }
        }

        public string Name
        {
            get => _name;
            set { _name = value; OnPropertyChanged(); OnPropertyChanged(nameof(IsValid)); }
        }

        public string Address
        {
            get => _address;
            set { _address = value; OnPropertyChanged(); OnPropertyChanged(nameof(IsValid)); }
        }

        public string City
        {
            get => _city;
            set { _city = value; OnPropertyChanged(); OnPropertyChanged(nameof(IsValid)); }
        }

        public string Country
        {
            get => _country;
            set { _country = value; OnPropertyChanged(); OnPropertyChanged(nameof(IsValid)); }
        }

        public string Tic
        {
            get => _tic;
            // Tic and Note do not affect IsValid, so only their own change is raised.
            set { _tic = value; OnPropertyChanged(); }
        }

        public string Note
        {
            get => _note;
            set { _note = value; OnPropertyChanged(); }
        }
        public ICommand OkCommand { get; }
        public ICommand CancelCommand { get; }
        public ICommand ClearCommand { get; }

        /// <summary>
        /// IdType and IdNumber are copied as they are, while the other strings pass through
        /// NullIfEmpty. For example, a Tic of "   " becomes null, but a whitespace ClientNumber
        /// would be kept.
        /// </summary>
        public GuestData ToGuestData() => new GuestData
        {
            Buyer = new Buyer
            {
                IdType = SelectedIdType,
                IdNumber = ClientNumber,
                Name = NullIfEmpty(Name),
                Address = NullIfEmpty(Address),
                City = NullIfEmpty(City),
                Country = NullIfEmpty(Country),
                Tic = NullIfEmpty(Tic)
            },
            Note = NullIfEmpty(Note)
        };

        private static string NullIfEmpty(string s) =>
            string.IsNullOrWhiteSpace(s) ? null : s;

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName supplies the calling property's name when a setter calls this with no
        /// argument.
        /// </summary>
        private void OnPropertyChanged([CallerMemberName] string name = null) =>
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));

        /// <summary>
        /// A minimal ICommand that runs the given delegates. CanExecute is true whenever no
        /// predicate was supplied.
        /// </summary>
        private sealed class RelayCommand : ICommand
        {
            private readonly Action<object> _execute;
            private readonly Func<object, bool> _canExecute;

            public RelayCommand(Action<object> execute, Func<object, bool> canExecute = null)
            {
                _execute = execute;
                _canExecute = canExecute;
            }

            public bool CanExecute(object parameter) => _canExecute == null || _canExecute(parameter);
            public void Execute(object parameter) => _execute(parameter);

            public event EventHandler CanExecuteChanged
            {
                // Handlers are forwarded to RequerySuggested only when a predicate exists. For
                // commands without one they are dropped, since CanExecute cannot change.
                add { if (_canExecute != null) CommandManager.RequerySuggested += value; }
                remove { if (_canExecute != null) CommandManager.RequerySuggested -= value; }
            }
        }
    }
}

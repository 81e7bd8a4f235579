using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using ReactiveUI;
using Studio.Interactions;
using Studio.MasterServer;
using VALVINOR.Master;
using VALVINOR.Master.Enum;

namespace Studio.ViewModels.Master
{
	/// <summary>The Master connection dialog: the connect page, or the status page while connected.</summary>
	public class MasterConnectionHostViewModel : ReactiveObject, IScreen
	{
		public MasterConnectionHostViewModel()
		{
			CloseWindowCommand = ReactiveCommand.CreateFromObservable(() => CloseWindowInteraction.Handle(Unit.Default));
			Router.Navigate.Execute(UserConnection.Instance.Status == ConnectionStatus.Connected
				? new MasterStatusViewModel(this)
				: new MasterConnectPanelViewModel(this)).Subscribe();
		}

		public RoutingState Router { get; } = new();

		public ReactiveCommand<Unit, Unit> CloseWindowCommand { get; }

		public Interaction<Unit, Unit> CloseWindowInteraction { get; } = new();
	}

	/// <summary>
	/// Connects to a Master server with an address, user name and password, optionally saved under a name (the saved
	/// connections are MasterCredentialManager's) and used for automatic connection at start.
	/// </summary>
	public class MasterConnectPanelViewModel : ReactiveObject, IRoutableViewModel
	{
		private readonly MasterConnectionHostViewModel _host;
		private string _serverAddress = string.Empty;
		private string _userName = string.Empty;
		private string _password = string.Empty;
		private bool _autoConnectToMaster;
		private SavedMasterCredentials? _selectedCredentials;
		private ConnectionStatus _status;

		public MasterConnectPanelViewModel(MasterConnectionHostViewModel host)
		{
			_host = host;
			_status = UserConnection.Instance.Status;
			_autoConnectToMaster = MasterCredentialManager.TryLoadCredentials(out _);
			Collection = new ObservableCollection<SavedMasterCredentials>(MasterCredentialManager.Load());

			var filled = this.WhenAnyValue(x => x.ServerAddress, x => x.UserName, x => x.Password,
				(address, user, password) => !string.IsNullOrWhiteSpace(address) && !string.IsNullOrWhiteSpace(user) && !string.IsNullOrEmpty(password));
			Connect = ReactiveCommand.CreateFromTask(async token =>
			{
				var credentials = Credentials();
				Status = ConnectionStatus.Connecting;
				try
				{
					await UserConnection.Instance.ConnectAsync(credentials, token);
				}
				finally
				{
					Status = UserConnection.Instance.Status;
				}

				if (AutoConnectToMaster)
					MasterCredentialManager.StoreCredentials(Credentials());
				else
					MasterCredentialManager.RemoveStoredCredentials();
			}, filled);
			// A refused login or an unreachable server is shown; the panel stays open.
			Connect.ThrownExceptions.SelectMany(MessageInteractions.Error.Handle).Subscribe();
			SaveCredentialsCommand = ReactiveCommand.CreateFromObservable(() => CreateMasterConnectShowDialog.Handle(Unit.Default)
				.Where(name => !string.IsNullOrWhiteSpace(name))
				.Do(name =>
				{
					Collection.Add(new SavedMasterCredentials { NameOfCredentials = name, Credentials = Credentials() });
					MasterCredentialManager.Save(Collection);
					this.RaisePropertyChanged(nameof(IsSaved));
				})
				.Select(_ => Unit.Default)
				.DefaultIfEmpty(Unit.Default), filled);
			RemoveCredentials = ReactiveCommand.Create(() =>
			{
				Collection.Remove(SelectedCredentials!);
				MasterCredentialManager.Save(Collection);
				SelectedCredentials = null;
			}, this.WhenAnyValue(x => x.SelectedCredentials).Select(c => c != null));
			RemoveSavedMasterCredentialsCommand = ReactiveCommand.Create<SavedMasterCredentials>(saved =>
			{
				Collection.Remove(saved);
				MasterCredentialManager.Save(Collection);
				if (SelectedCredentials == saved)
					SelectedCredentials = null;
				this.RaisePropertyChanged(nameof(IsSaved));
			});
			CancelCommand = host.CloseWindowCommand;

			this.WhenAnyValue(x => x.SelectedCredentials).WhereNotNull().Subscribe(saved =>
			{
				ServerAddress = saved.Credentials.ServerAddress;
				UserName = saved.Credentials.UserName;
				Password = saved.Credentials.RawPassword;
			});
		}

		public string UrlPathSegment => "connect";

		public IScreen HostScreen => _host;

		public ObservableCollection<SavedMasterCredentials> Collection { get; }

		public SavedMasterCredentials? SelectedCredentials
		{
			get => _selectedCredentials;
			set => this.RaiseAndSetIfChanged(ref _selectedCredentials, value);
		}

		public string ServerAddress
		{
			get => _serverAddress;
			set { this.RaiseAndSetIfChanged(ref _serverAddress, value); this.RaisePropertyChanged(nameof(IsSaved)); }
		}

		public string UserName
		{
			get => _userName;
			set { this.RaiseAndSetIfChanged(ref _userName, value); this.RaisePropertyChanged(nameof(IsSaved)); }
		}

		public string Password
		{
			get => _password;
			set => this.RaiseAndSetIfChanged(ref _password, value);
		}

		public bool AutoConnectToMaster
		{
			get => _autoConnectToMaster;
			set => this.RaiseAndSetIfChanged(ref _autoConnectToMaster, value);
		}

		public ConnectionStatus Status
		{
			get => _status;
			private set => this.RaiseAndSetIfChanged(ref _status, value);
		}

		/// <summary>The address and user entered are among the saved connections.</summary>
		public bool IsSaved => Collection.Any(c => c.Credentials.ServerAddress == ServerAddress && c.Credentials.UserName == UserName);

		public ReactiveCommand<Unit, Unit> Connect { get; }

		public ReactiveCommand<Unit, Unit> SaveCredentialsCommand { get; }

		public ReactiveCommand<Unit, Unit> RemoveCredentials { get; }

		/// <summary>Removes the saved connection given (the delete button of its row).</summary>
		public ReactiveCommand<SavedMasterCredentials, Unit> RemoveSavedMasterCredentialsCommand { get; }

		public ReactiveCommand<Unit, Unit> CancelCommand { get; }

		/// <summary>Output: the name to save the connection under, null or empty when cancelled.</summary>
		public Interaction<Unit, string> CreateMasterConnectShowDialog { get; } = new();

		private MasterCredentials Credentials() => new() { ServerAddress = ServerAddress, UserName = UserName, RawPassword = Password };
	}

	/// <summary>The connected server and user; disconnect, or disconnect and connect anew.</summary>
	public class MasterStatusViewModel : ReactiveObject, IRoutableViewModel
	{
		private readonly MasterConnectionHostViewModel _host;

		public MasterStatusViewModel(MasterConnectionHostViewModel host)
		{
			_host = host;
			ServerAddress = UserConnection.Instance.ServerAddress;
			UserName = UserConnection.Instance.UserName;
			DisconnectAndClose = ReactiveCommand.CreateFromObservable(() => Disconnect().SelectMany(_ => host.CloseWindowCommand.Execute()));
			DisconnectAndSetNewConnection = ReactiveCommand.CreateFromObservable(() => Disconnect()
				.SelectMany(_ => host.Router.NavigateAndReset.Execute(new MasterConnectPanelViewModel(host)))
				.Select(_ => Unit.Default));
			CancelCommand = host.CloseWindowCommand;
		}

		public string UrlPathSegment => "status";

		public IScreen HostScreen => _host;

		public string ServerAddress { get; }

		public string UserName { get; }

		public ReactiveCommand<Unit, Unit> DisconnectAndClose { get; }

		public ReactiveCommand<Unit, Unit> DisconnectAndSetNewConnection { get; }

		public ReactiveCommand<Unit, Unit> CancelCommand { get; }

		public Interaction<Unit, Unit> ShowDisconnectMessageInteraction { get; } = new();

		private IObservable<Unit> Disconnect()
		{
			UserConnection.Instance.Disconnect();
			MasterCredentialManager.RemoveStoredCredentials();
			return ShowDisconnectMessageInteraction.Handle(Unit.Default);
		}
	}
}

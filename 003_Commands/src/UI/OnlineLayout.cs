using System;
using System.Threading.Tasks;
using System.Timers;
using Commands.ViewModels;
using Eto.Forms;
using Rhino;
using Rhino.PlugIns;
using Rhino.Runtime;
using Rhino.UI;

namespace Commands.UI
{
  /// <summary>
  /// Online tab that debounces typing before running searches against the package sources.
  /// </summary>
  internal class OnlineLayout : BaseLayout
  {
    /// <summary>
    /// Each keystroke restarts this 750 ms one-shot delay, so a search runs only after typing
    /// pauses for that long.
    /// </summary>
    private readonly Timer _timer = new Timer(750) { Enabled = false };
    private PackageManagerViewModel _pmvm;
    private string _term;
    private bool _ready;

    /// <summary>
    /// A fresh online page on a view model of its own, over the package manager's settings (written from its caller,
    /// CustomTab, which puts one in place of its first page).
    /// </summary>
    public OnlineLayout() : this(new PackageManagerViewModel(CommandsPlugIn.Instance.CommandSettings("PackageManager"), null))
    {
      DataContext = _pmvm;
    }

    public OnlineLayout(PackageManagerViewModel pmvm) : base(new OnlineSidePanel())
    {
      _pmvm = pmvm;
      _gridview.BindDataContext<GridView, PackageManagerViewModel>(c => c.DataStore, (m) => m.OnlinePackagesFilterCollection, DualBindingMode.TwoWay);

      SearchTerm = pmvm.SearchTerm;
      _searchbox.TextChanged += Search_box_TextChanged;
      _timer.Elapsed += Timer_elapsed;
      _prerelease.CheckedChanged += Prerelease_checkChanged;

      _gridview.SelectedItemBinding.BindDataContext((PackageManagerViewModel m) => m.OnlineSelectedPackage, DualBindingMode.TwoWay);
    }

    public string SearchTerm
    {
      get { return _term; }
      set
      {
        _term = value;
        _searchbox.Text = value;
      }
    }
    public bool Ready { set { _ready = value; } }

    private void Search_box_TextChanged(object sender, EventArgs e)
    {
      _term = _searchbox.Text;
      _timer.Stop();
      _timer.Start();
    }

    /// <summary>
    /// Elapsed fires on a timer thread, so the view model term is updated through the UI thread
    /// while the search runs on a task.
    /// </summary>
    private void Timer_elapsed(object sender, ElapsedEventArgs e)
    {
      System.Threading.Tasks.Task.Run(() => DoSearch(_term));
      Application.Instance.Invoke(() => _pmvm.SearchTerm = _term);
    }

    private void Prerelease_checkChanged(object sender, EventArgs e)
    {
      // event handler is called during construction time before things have fully bound themselves.  This creates also the OnlinePackages and SearchBox might not be completely rendered.
      // Ready means that this OnlineLayout Control has been constructed and can handle operations
      if( _ready  )
        Task.Run(() => DoSearch(_term));
    }

    /// <summary>
    /// Stopping the timer first prevents a pending debounce from starting a second search for the
    /// same term.
    /// </summary>
    internal async Task DoSearch(string term = null)
    {
      _timer.Stop();
      await _pmvm.OnlinePackagesTask(term);
    }
  }
}

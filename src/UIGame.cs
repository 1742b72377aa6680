/*
 * Holds the in-game root page and a set of static text formatters. Each frame Update keeps the
 * tavern or world subpage open, eases the page's top offset to clear an ad banner (or a fixed gap
 * in developer mode), and creates and toggles the developer panel. The two navigation methods hand
 * the tavern or earth world to the shared transition sequence before opening it. The number and
 * time formatters are static and share one StringBuilder and one flag array, which each call
 * empties or overwrites before returning.
 */
using UnityEngine;

public partial class UIGame : UIPage
{
	public UIWorld WorldUI;
	public UITavern TavernUI;
	public Sequence_TavernTransition TavernTransition;
	[System.NonSerialized] GUIManager subManager;
	
	public UIDVLMD DeveloperUI;
	public UnityEngine.UI.Image AdDim;

	public UIMessages MessagesUI;
	public UIPage AchievementsUI;
	public UIAchievementBar AchievementBarUI;
	
	public Game Game => Singleton<Game>.Instance;
	
	/// <summary>
	/// When the manager's active page is a UIMenu, this takes the Deactivate_NoDisable path instead
	/// of the base one; Update then disables the page once it has been inactive for more than 0.1
	/// s.
	/// </summary>
	public override void Deactivate()
	{
		if (Manager.Active is UIMenu)
		{
			Deactivate_NoDisable();
			return;
		}

		base.Deactivate();
	}
	
	public void Update()
	{
		// The 0.1 s wait lets the page disable itself a short while after deactivation rather than
		// in the same frame.
		if (!IsActive && TimeSinceDeactivation > 0.1f)
			Disable();

		// Get subpage.
		UIPage sub = Game.World == Game.Tavern ? (UIPage)TavernUI : WorldUI;

		// Navigate subpage.
		if (subManager == null)
			subManager = GetComponent<GUIManager>();
		// This runs every frame, so if something closes the current subpage it is reopened on the
		// next Update; the tavern page is chosen only while the current world is the tavern.
		if (!sub.IsActive)
			sub.AttemptNavigateToSelf();

		// Check developer mode.
		bool devMode = Singleton<Scene>.Instance.Settings.GetDeveloperMode();
		
		// Calculate ad banner box.
		AdvertManager ads = Singleton<Scene>.Instance.AdvertManager;
		// A banner height of zero leaves adMax at 0, which skips the canvas conversion and lets
		// the page ease back to full height.
		float adBannerH = ads.BannerHeight * DisplayMetricsAndroid.Density;
		float adMax = 0;

		if (adBannerH > 0)
		{
			var canvas = GetComponentInParent<Canvas>();
			var canvasRt = (RectTransform)canvas.transform;
			
			Vector2 bannerTop;
			// The screen point sits at the banner height above the screen's bottom edge and is
			// converted into canvas-local units.
			RectTransformUtility.ScreenPointToLocalPointInRectangle(canvasRt, new Vector2(0, adMax + adBannerH), canvas.worldCamera, out bannerTop);
			
			// If the canvas pivot is centred, yMax is half the canvas height and bannerTop.y is
			// minus half the height plus the banner, so adMax comes out as minus the banner height
			// in canvas units.
			adMax = -(canvasRt.rect.yMax + bannerTop.y);
		}

		// Push for dev UI.
		if (devMode)
			adMax = -200;

		// Lerp.
		var offset = rectTransform.offsetMax;
		// Skipping the write once the target is reached avoids touching the layout on every frame.
		if (offset.y != adMax)
		{
			// The blend factor is deltaTime divided by 0.05 and clamped, so any frame of 0.05 s or
			// longer passes 1.
			offset.y = Easing.PowerEase(offset.y, adMax, 2f, Mathf.Clamp01(Time.deltaTime / 0.05f), 0f);
			rectTransform.offsetMax = offset;
		}

		// Dev UI.
		if (DeveloperUI == null && devMode)
		{
			// The panel is created at most once: after DeveloperUI is set this block no longer
			// runs, and later frames only toggle its active state.
			SR_DVLMode.Require();
			var instance = SR_DVLMode.GetInstance();
			DeveloperUI = instance != null ? instance.GetComponent<UIDVLMD>() : null;

			// Passing false keeps the panel's local layout rather than its world position when it
			// moves under this page.
			if (DeveloperUI != null)
				DeveloperUI.transform.SetParent(transform, false);
		}

		if (DeveloperUI != null)
			DeveloperUI.gameObject.SetActive(devMode);

		// Dim.
		if (AdDim != null)
			AdDim.gameObject.SetActive(offset.y < -0.01f);
	}
	
	public void NavigateToTavern()
	{
		// The tavern is made ready before the transition is given it; the earth route does not
		// make this call.
		Game.Tavern.Require();
		TavernTransition.Initialise(Game.Tavern);
		TavernTransition.NavigateToSelf();
	}

	public void NavigateToEarth()
	{
		TavernTransition.Initialise(Game.Earth);
		TavernTransition.NavigateToSelf();
	}

	/// <summary>
	/// Shared scratch buffer for StringifyValueLarge and StringifyTime; both read the result and
	/// then set Length to 0, so each call starts from an empty builder.
	/// </summary>
	static System.Text.StringBuilder builder = new System.Text.StringBuilder();
	
	static string StringifyMagnitude(double amnt, double magnitude, string magnitudeSuffix, int maxDecimals = 1)
	{
		// The amount is divided down, then shown with up to two decimals below 10, one below 100,
		// and none otherwise, each capped by maxDecimals: 12345 with 1000 and "k" gives 12.345,
		// shown as "12.3k", while 150000 gives "150k".
		amnt /= magnitude;

		return (maxDecimals >= 2 && amnt < 10 ? amnt.ToString("0.##")
		      : maxDecimals >= 1 && amnt < 100 ? amnt.ToString("0.#") : amnt.ToString("0")) + magnitudeSuffix;
	}

	static double MinifyMagnitude(double amnt, double magnitude, string magnitudeSuffix, int maxDecimals = 1)
	{
		amnt /= magnitude;

		// Uses the same decimal rules as StringifyMagnitude but returns the rounded number in the
		// divided unit rather than text: 12345 with 1000 gives Round(123.45) / 10 = 12.3.
		return maxDecimals >= 2 && amnt < 10
			? System.Math.Round(amnt * 100) / 100
			: maxDecimals >= 1 && amnt < 100
				? System.Math.Round(amnt * 10) / 10 : System.Math.Round(amnt);
	}
	
	public static string StringifyValue(double amnt, bool fraction = false)
	{
		// Each threshold equals its divisor, so the divided amount is at least 1 in every branch;
		// only plain values below 1000 use fraction, which keeps one decimal (42.37 gives "42.4")
		// instead of none (42.37 gives "42").
		return amnt >= 1.0000000200408773e21 ? StringifyMagnitude(amnt, 1.0000000200408773e21, "s")
		     : amnt >= 9.999999843067494e17 ? StringifyMagnitude(amnt, 9.999999843067494e17, "Q")
			 : amnt >= 9.99999986991104e14 ? StringifyMagnitude(amnt, 9.99999986991104e14, "q")
			 : amnt >= 9.99999995904e11 ? StringifyMagnitude(amnt, 9.99999995904e11, "t")
			 : amnt >= 1_000_000_000.0 ? StringifyMagnitude(amnt, 1_000_000_000, "b")
			 : amnt >= 1_000_000.0 ? StringifyMagnitude(amnt, 1_000_000, "m")
			 : amnt >= 1000.0 ? StringifyMagnitude(amnt, 1000, "k")
			 : StringifyMagnitude(amnt, 1, string.Empty, fraction ? 1 : 0);
	}

	public static string StringifyCount(float count)
	{
		// All branches pass maxDecimals 0, so counts show whole numbers only: 25600 gives 25.6,
		// formatted with "0" as "26k".
		return count >= 1e21f ? StringifyMagnitude(count, 1.0000000200408773e21, "s", 0)
		     : count >= 1e18f ? StringifyMagnitude(count, 9.999999843067494e17, "Q", 0)
			 : count >= 1e15f ? StringifyMagnitude(count, 9.99999986991104e14, "q", 0)
			 : count >= 1e12f ? StringifyMagnitude(count, 9.99999995904e11, "t", 0)
			 : count >= 1_000_000_000f ? StringifyMagnitude(count, 1_000_000_000, "b", 0)
			 : count >= 1_000_000f ? StringifyMagnitude(count, 1_000_000, "m", 0)
			 : count >= 1000f ? StringifyMagnitude(count, 1000, "k", 0)
			 : StringifyMagnitude(count, 1, string.Empty, 0);
	}

	public static string StringifyValueLarge(double value)
	{
		builder.Append(value.ToString("0"));

		// Commas are inserted from the right every three digits: "1234567" gets one at index 4,
		// giving "1234,567", then one at index 1, giving "1,234,567".
		for (int i = builder.Length - 3; i > 0; i -= 3)
			builder.Insert(i, ',');

		string str = builder.ToString();
		builder.Length = 0;
		return str;
	}

	/// <summary>
	/// Assigns amnt to dest and reports whether it differed, so callers can refresh text only when
	/// the value changes.
	/// </summary>
	public static bool ChangedValue(ref int dest, int amnt)
	{
		if (dest == amnt)
			return false;
		
		dest = amnt;
		return true;
	}

	public static bool ChangedValue(ref float dest, float amnt, bool fraction = false)
	{
		// dest keeps the rounded value in its divided unit, so the comparison is done at display
		// precision: 12345 and 12349 both round to 12.3 and report no change.
		float rounded = (float)(amnt >= 1e12f ? MinifyMagnitude(amnt, 1_000_000_000_000, "t")
		        : amnt >= 1_000_000_000f ? MinifyMagnitude(amnt, 1_000_000_000, "b")
			    : amnt >= 1_000_000f ? MinifyMagnitude(amnt, 1_000_000, "m")
			    : amnt >= 1000f ? MinifyMagnitude(amnt, 1000, "k")
			    : MinifyMagnitude(amnt, 1, string.Empty, fraction ? 1 : 0));
		
		if (rounded == dest)
			return false;
		
		dest = rounded;
		return true;
	}

	public static string StringifyTime(System.TimeSpan time)
	{
		return StringifyTime(time, TimeFormat.TinySecondsPlus);
	}

	/// <summary>
	/// Holds the settings for StringifyTime: a visibility rule for each unit from years down to
	/// seconds, the label style, the separator and how many units may be shown.
	/// </summary>
	public struct TimeFormat
	{
		public enum LabelFormats
		{
			Tiny,
			Small,
			Normal,
		}
		
		public enum ItemVis
		{
			Always,
			OptionalPlus,
			Optional,
			Never
		}

		public struct StringFormat
		{
			public string DigitFmt;
			public string Tiny;
			public string Short;
			public string Normal;

			public StringFormat(string dgtFmt, string tiny, string shrt, string nrm)
			{
				DigitFmt = dgtFmt;
				Tiny = tiny;
				Short = shrt;
				Normal = nrm;
			}
		}
		
		public ItemVis Seconds;
		public ItemVis Minutes;
		public ItemVis Hours;
		public ItemVis Days;
		public ItemVis Years;
		/// <summary>
		/// Counted from the first unit shown, so 2 with hours as the largest shown unit allows
		/// hours and minutes only.
		/// </summary>
		public int MaxItems;
		public LabelFormats LabelFormat;
		public string Separator;
		
		/// <summary>
		/// Seconds always show, and each larger unit shows when its count is nonzero or once a
		/// larger unit has shown; the first preset also uses tiny labels and a two-unit limit.
		/// </summary>
		public static readonly TimeFormat TinySecondsPlus = new TimeFormat(ItemVis.Always, ItemVis.OptionalPlus)
			.SetLabel(LabelFormats.Tiny, " ")
			.SetItems(2);
		public static readonly TimeFormat SmallSecondsPlus = new TimeFormat(ItemVis.Always, ItemVis.OptionalPlus)
			.SetLabel(LabelFormats.Small, " ");
		public static readonly TimeFormat NormalSecondsPlus = new TimeFormat(ItemVis.Always, ItemVis.OptionalPlus)
			.SetLabel(LabelFormats.Normal, " ");
		public static readonly TimeFormat SmallConcise = new TimeFormat(ItemVis.Optional, ItemVis.Optional)
			.SetLabel(LabelFormats.Small, " ");
		/// <summary>
		/// Ordered years, days, hours, minutes, seconds to match Get and t_timeSpans; minutes and
		/// seconds are padded to two digits when they are not the first unit.
		/// </summary>
		public static StringFormat[] StringFormats = new StringFormat[]
		{
			new StringFormat("0", "y", " yrs", " years"),
			new StringFormat("0", "d", " days", " days"),
			new StringFormat("0", "h", " hrs", " hours"),
			new StringFormat("00", "m", " min", " minutes"),
			new StringFormat("00", "s", " sec", " seconds"),
		};

		/// <summary>
		/// The minutes setting is reused for hours, days and years.
		/// </summary>
		public TimeFormat(ItemVis seconds, ItemVis minutes)
			: this(seconds, minutes, minutes, minutes, minutes) { }

		public TimeFormat(ItemVis seconds, ItemVis minutes, ItemVis hours)
			: this(seconds, minutes, hours, hours, hours) { }

		public TimeFormat(ItemVis seconds, ItemVis minutes, ItemVis hours, ItemVis days, ItemVis years)
		{
			LabelFormat = LabelFormats.Normal;
			Separator = " ";
			
			Seconds = seconds;
			Minutes = minutes;
			Hours = hours;
			Days = days;
			Years = years;
			MaxItems = 3;
		}
		
		public TimeFormat SetLabel(LabelFormats label, string separator)
		{
			LabelFormat = label;
			Separator = separator;
			// Because TimeFormat is a struct, the setter changes the value it runs on and returns
			// a copy; called on a readonly preset it acts on a copy, so the preset keeps its
			// settings and only the returned value carries the change.
			return this;
		}

		public TimeFormat SetItems(int count)
		{
			MaxItems = count;
			return this;
		}

		public TimeFormat SetVisibility(ItemVis vis)
		{
			Seconds = vis;
			Minutes = vis;
			Hours = vis;
			Days = vis;
			return this;
		}

		/// <summary>
		/// Index 0 is years and 4 is seconds, the same order as t_timeSpans and StringFormats; any
		/// other index throws.
		/// </summary>
		public ItemVis Get(int i)
		{
			switch (i)
			{
				case 0: return Years;
				case 1: return Days;
				case 2: return Hours;
				case 3: return Minutes;
				case 4: return Seconds;
				default: throw new System.ArgumentOutOfRangeException(nameof(i));
			}
		}
	}

	/// <summary>
	/// TimeSpan ticks per year of 365 days, day, hour, minute and second, largest first.
	/// </summary>
	static long[] t_timeSpans =
	{
		864_000_000_000L * 365, 864_000_000_000L,
		36_000_000_000L, 10_000_000L * 60, 10_000_000L
	};
	
	/// <summary>
	/// Scratch flags filled by the first loop of StringifyTime and read by the second; only the
	/// first five entries are used.
	/// </summary>
	static bool[] t_include = new bool[8];

	public static string StringifyTime(System.TimeSpan time, TimeFormat format)
	{
		// With TinySecondsPlus, 3725 s shows hours first (index 2), minutes and seconds follow,
		// and lastInclude is 2 + 2 = 4, so seconds are cut and the text is "1h 02m".
		if (time == System.TimeSpan.MaxValue)
			return "--";

		int firstInclude = -1;
		var remainder = time;

		// Determine which items should be included.
		for (int i = 0; i < t_timeSpans.Length; i++)
		{
			t_include[i] = ShouldShow(format.Get(i), ref remainder, t_timeSpans[i], i, ref firstInclude);
		}

		// If no unit shows, firstInclude stays -1, no flag is set and the result is an empty
		// string.
		int lastInclude = firstInclude + format.MaxItems;

		for (int i = 0; i < t_timeSpans.Length; i++)
		{
			if (!t_include[i] || lastInclude <= i)
				continue;

			// Items take their counts from the full time in turn, and skipped units leave their
			// part to the next unit that does show.
			StringifyTime_Item(builder, ref time, t_timeSpans[i], format, i);
		}

		string str = builder.ToString();
		builder.Length = 0;
		return str;
	}

	/// <summary>
	/// Whether unit index shows: Always does, Never does not, Optional when its count is nonzero,
	/// OptionalPlus also once a larger unit shows. A shown unit takes its count out of remainder
	/// (a hidden one leaves it to the smaller units) and sets firstInclude if none is set yet.
	/// </summary>
	static bool ShouldShow(TimeFormat.ItemVis vis, ref System.TimeSpan remainder, long spanTicks, int index, ref int firstInclude)
	{
		if (vis == TimeFormat.ItemVis.Never)
			return false;

		// Integer division truncates, so 59.9 s counts as 59 seconds and 0 minutes.
		long count = remainder.Ticks / spanTicks;
		bool show = vis == TimeFormat.ItemVis.Always
		         || count != 0
		         || vis == TimeFormat.ItemVis.OptionalPlus && firstInclude >= 0;
		if (!show)
			return false;

		remainder = new System.TimeSpan(remainder.Ticks - count * spanTicks);
		if (firstInclude < 0)
			firstInclude = index;
		return true;
	}

	/// <summary>
	/// Appends one unit, e.g. "02m", and takes it out of time. Units after the first are padded by
	/// their DigitFmt and set off by the format's separator.
	/// </summary>
	static void StringifyTime_Item(System.Text.StringBuilder builder, ref System.TimeSpan time, long spanTicks, TimeFormat format, int index)
	{
		long count = time.Ticks / spanTicks;
		time = new System.TimeSpan(time.Ticks - count * spanTicks);

		TimeFormat.StringFormat strings = TimeFormat.StringFormats[index];
		if (builder.Length > 0)
		{
			builder.Append(format.Separator);
			builder.Append(count.ToString(strings.DigitFmt));
		}
		else
		{
			// The first unit is left unpadded, so five minutes reads "5m" rather than "05m".
			builder.Append(count.ToString());
		}

		builder.Append(format.LabelFormat == TimeFormat.LabelFormats.Tiny ? strings.Tiny
		             : format.LabelFormat == TimeFormat.LabelFormats.Small ? strings.Short
		             : strings.Normal);
	}
}

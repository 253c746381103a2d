/*
 * Draws a UI bar whose filled length shows Value, clamped to -1..1, over a background and under an
 * optional border, colored by the value's sign. Awake builds the child objects and then runs
 * OnPoolGet, which restores the defaults each time the object comes from the pool. Each property
 * setter stores its field and reruns SetValue, so all visuals are recomputed from the fields.
 */
using Telmetra.StarDynasties.Engine.UI;
using Color = UnityEngine.Color;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Math = System.Math;

class BarController : PooledBehaviour, IPointerEnterHandler, IPointerExitHandler
{
	private Image BackgroundImage;
	private Image BorderImage;
	private GameObject Bar;
	private Image BarImage;
	private float _Value;
	private bool _IsVertical;
	private bool _IsShowingBorder;
	private bool _IsThickBorder;
	private Color _Color;
	private Color _BackgroundColor;
	private Color _BorderColor;
	private Color _ColorIfNegative;
	private Color _BorderColorIfNegative;
	private Color _BorderColorIfZero;
	private ZeroPointEnum _ZeroPoint;
	public LayoutElement LayoutElement { get; private set; }
	public float Value
	{
		get { return _Value; }
		set { SetValue(value); }
	}
	public bool IsVertical
	{
		get { return _IsVertical; }
		set
		{
			_IsVertical = value;
			SetValue(_Value);
		}
	}
	public bool IsShowingBorder
	{
		get { return _IsShowingBorder; }
		set
		{
			_IsShowingBorder = value;
			SetValue(_Value);
		}
	}
	public bool IsThickBorder
	{
		get { return _IsThickBorder; }
		set
		{
			_IsThickBorder = value;
			SetValue(_Value);
		}
	}
	public ZeroPointEnum ZeroPoint
	{
		get { return _ZeroPoint; }
		set
		{
			_ZeroPoint = value;
			SetValue(_Value);
		}
	}
	public Color Color
	{
		get { return _Color; }
		set
		{
			_Color = value;
			SetValue(_Value);
		}
	}

	public Color BackgroundColor
	{
		get { return _BackgroundColor; }
		set
		{
			_BackgroundColor = value;
			SetValue(_Value);
		}
	}

	public Color BorderColor
	{
		get { return _BorderColor; }
		set
		{
			_BorderColor = value;
			SetValue(_Value);
		}
	}

	public Color ColorIfNegative
	{
		get { return _ColorIfNegative; }
		set
		{
			_ColorIfNegative = value;
			SetValue(_Value);
		}
	}

	public Color BorderColorIfNegative
	{
		get { return _BorderColorIfNegative; }
		set
		{
			_BorderColorIfNegative = value;
			SetValue(_Value);
		}
	}

	public Color BorderColorIfZero
	{
		get { return _BorderColorIfZero; }
		set
		{
			_BorderColorIfZero = value;
			SetValue(_Value);
		}
	}

	public event PointerEventHandler PointerEntered;
	public event PointerEventHandler PointerExited;

	private void Awake()
	{
		if (gameObject.GetComponent<RectTransform>() == null) gameObject.AddComponent<RectTransform>();

		// The background sits on this object; Bar and then Border are children created after it,
		// so the border draws on top.
		BackgroundImage = gameObject.AddComponent<Image>();

		Bar = UIFactory.CreateEmpty("Bar", gameObject);
		BarImage = Bar.AddComponent<Image>();

		GameObject borderGameObject = UIFactory.CreateEmpty("Border", gameObject);
		BorderImage = borderGameObject.AddComponent<Image>();
		BorderImage.SetConcise(Color.white, MainManager.ResourceManager.GetImage("border1px"));
		UIFactory.SetCustomStretch(borderGameObject, 0.0f, 0, 1f, 1f);

		// LayoutElement has to exist before OnPoolGet runs, because OnPoolGet writes its sizes.
		LayoutElement = gameObject.AddComponent<LayoutElement>();

		OnPoolGet();
	}

	public override void OnPoolGet()
	{
		base.OnPoolGet();
		_IsVertical = false;
		_IsShowingBorder = true;
		_ZeroPoint = ZeroPointEnum.LeftBottom;
		_Color = ColorLibrary.BarPositive.ToColor();
		_BackgroundColor = Color.black;
		// Default border colors come from the default fills, so setting Color later does not
		// change BorderColor.
		_BorderColor = _Color.Darken(0.5f);
		_ColorIfNegative = ColorLibrary.BarNegative.ToColor();
		_BorderColorIfNegative = _ColorIfNegative.Darken(0.5f);
		_BorderColorIfZero = _BorderColor;
		SetValue(0);

		LayoutElement.minWidth = 0;
		LayoutElement.minHeight = 0;
		LayoutElement.preferredWidth = 0;
		LayoutElement.preferredHeight = 0;
		// Zero preferred size with maximal flexible size lets the bar take all the spare room a
		// layout group gives it.
		LayoutElement.flexibleWidth = float.MaxValue;
		LayoutElement.flexibleHeight = float.MaxValue;

		BackgroundImage.enabled = true;
		LayoutElement.enabled = true;
	}

	/// <summary>
	/// Recomputes every visual from the fields: background color, bar extent, border visibility,
	/// and bar and border colors by sign.
	/// </summary>
	private void SetValue(float value)
	{
		BackgroundImage.SetConcise(_BackgroundColor);
		// Clamping means a value of 1.7 is stored and drawn as 1, and -3 as -1.
		_Value = Math.Max(-1, Math.Min(1, value));
		// From LeftBottom the bar grows from the left edge, or the bottom when vertical, by the
		// absolute value, so -0.4 and 0.4 both fill 0.4 of the length and differ only in color.
		if (_ZeroPoint == ZeroPointEnum.LeftBottom)
		{
			if (_IsVertical)
				UIFactory.SetCustomStretch(Bar, 0, 0, 1, Math.Abs(_Value));
			else
				UIFactory.SetCustomStretch(Bar, 0, 0, Math.Abs(_Value), 1);
		}
		else
		{
			// From Middle, v*0.5+0.5 maps -1..1 to 0..1 and the bar spans between that point and
			// the center: 0.6 gives 0.5 to 0.8, -0.6 gives 0.2 to 0.5, and 0 gives an empty 0.5 to
			// 0.5.
			if (_IsVertical)
				UIFactory.SetCustomStretch(Bar, 0, Math.Min(0.5f, _Value * 0.5f + 0.5f), 1, Math.Max(0.5f, _Value * 0.5f + 0.5f));
			else
				UIFactory.SetCustomStretch(Bar, Math.Min(0.5f, _Value * 0.5f + 0.5f), 0, Math.Max(0.5f, _Value * 0.5f + 0.5f), 1);
		}

		// Border colors below are only written while the border is shown; a hidden border is
		// recolored when showing it calls SetValue again.
		BorderImage.gameObject.SetActive(_IsShowingBorder);
		if (_Value > 0)
		{
			BarImage.color = _Color;
			if (_IsShowingBorder)
			{
				BorderImage.color = _BorderColor;
				BorderImage.sprite = _IsThickBorder ? MainManager.ResourceManager.GetImage("border2px") : MainManager.ResourceManager.GetImage("border1px");
			}
		}
		else if (_Value < 0)
		{
			BarImage.color = _ColorIfNegative;
			if (_IsShowingBorder)
			{
				BorderImage.color = _BorderColorIfNegative;
				BorderImage.sprite = _IsThickBorder ? MainManager.ResourceManager.GetImage("border2px") : MainManager.ResourceManager.GetImage("border1px");
			}
		}
		else
		{
			// At exactly zero the bar keeps its previous color, which does not show because its
			// extent is empty in both modes.
			if (_IsShowingBorder)
			{
				BorderImage.color = _BorderColorIfZero;
				BorderImage.sprite = _IsThickBorder ? MainManager.ResourceManager.GetImage("border2px") : MainManager.ResourceManager.GetImage("border1px");
			}
		}
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
		if (PointerEntered != null) PointerEntered(gameObject, eventData);
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		if (PointerExited != null) PointerExited(gameObject, eventData);
	}

	public enum ZeroPointEnum
	{
		LeftBottom,
		Middle
	}
}

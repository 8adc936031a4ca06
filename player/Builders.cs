// Stands in for the scene and prefab files: each builder creates just the objects, children,
// components and references that its handler uses, and is registered by name with Scene and BMPool.
using System.Linq;
using Global;
using PriveLio;
using UnityEngine;

/// <summary>
/// Each builder returns a new inactive root holding just the components and references its handler
/// reads. RegisterAll hands each builder to Scene.Register or BMPool.Register under a name.
/// </summary>
public static class Builders
{
	#region helpers

	/// <summary>
	/// The root is made inactive before anything is added, so nothing in the tree runs while the
	/// builder is still wiring references. Whoever receives the root activates it.
	/// </summary>
	static GameObject Root(string name)
	{
		GameObject go = new GameObject(name);
		go.SetActive(false);
		return go;
	}

	/// <summary>
	/// Children are active unless told otherwise. Passing false keeps an object hidden even after
	/// its root is activated, as with the band, guide square, finger and forms.
	/// </summary>
	static GameObject Obj(string name, Transform parent, bool active = true)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		go.SetActive(active);
		return go;
	}

	/// <summary>
	/// Player.Show lists only text meshes whose text is not empty. A label built with the default
	/// "" stays off the printed screen until its handler writes to it.
	/// </summary>
	static tk2dTextMesh Text(string name, Transform parent, string text = "")
	{
		tk2dTextMesh mesh = Obj(name, parent).AddComponent<tk2dTextMesh>();
		mesh.text = text;
		return mesh;
	}

	static tk2dSprite Sprite(string name, Transform parent, bool active = true)
	{
		return Obj(name, parent, active).AddComponent<tk2dSprite>();
	}

	/// <summary>
	/// The CountAnimation sits on the same object as the mesh and is pointed back at it.
	/// </summary>
	static tk2dTextMesh Counter(string name, Transform parent)
	{
		tk2dTextMesh mesh = Text(name, parent);
		mesh.gameObject.AddComponent<CountAnimation>().text = mesh;
		return mesh;
	}

	/// <summary>A button whose click sends method(item) to target.</summary>
	static tk2dUIItem Button(string name, Transform parent, GameObject target, string method = "OnClick")
	{
		// Player.Show lists a button only if it has no BoxCollider or an enabled one. Disabling
		// this collider therefore also drops the button from the printed list.
		GameObject go = Obj(name, parent);
		go.AddComponent<BoxCollider>();
		tk2dUIItem item = go.AddComponent<tk2dUIItem>();
		item.sendMessageTarget = target;
		item.SendMessageOnClickMethodName = method;
		return item;
	}

	static tk2dUIToggleButton Toggle(string name, Transform parent, GameObject target, string method)
	{
		// The inner button gets no target, so the plain click message goes nowhere. The toggle
		// carries the message instead, and Player.Label reads its IsOn to print [on] or [off].
		tk2dUIItem item = Button(name, parent, null);
		tk2dUIToggleButton toggle = item.gameObject.AddComponent<tk2dUIToggleButton>();
		toggle.uiItem = item;
		toggle.sendMessageTarget = target;
		toggle.SendMessageOnToggleMethodName = method;
		return toggle;
	}

	/// <summary>
	/// The coin display always sits at local (3.5, 7.5, 0) under its parent, with its count in a
	/// "curCoin" counter child.
	/// </summary>
	static MyCoin Coin(Transform parent)
	{
		MyCoin coin = Obj("myCoin", parent).AddComponent<MyCoin>();
		coin.transform.localPosition = new Vector3(3.5f, 7.5f, 0);
		coin.curCoin = Counter("curCoin", coin.transform);
		return coin;
	}

	/// <summary>
	/// Always three stars, named star0 to star2, each with a "star" sprite child. When full is set,
	/// each also gets text, shadow and particle children, so Stars(t, true) makes three stars with
	/// four children each.
	/// </summary>
	static GameObject[] Stars(Transform parent, bool full)
	{
		return Enumerable.Range(0, 3).Select(i => {
			GameObject star = Obj("star" + i, parent);
			Sprite("star", star.transform);
			if (full)
			{
				Obj("text", star.transform);
				Obj("shadow", star.transform);
				Obj("particle", star.transform).AddComponent<ParticleSystem>();
			}
			return star;
		}).ToArray();
	}

	/// <summary>
	/// Shared by PlayScene (a GameManager) and TutorialPopup (a TutorialManager). Board.SetupBoard
	/// parents pooled DefaultTiles under containerD and ColorTiles under containerC. Player.IsHint
	/// measures the guide square against containerD's position.
	/// </summary>
	static T Manager<T>(Transform parent) where T : GameManager, new()
	{
		GameObject go = Obj("GameManager", parent);
		T gm = go.AddComponent<T>();
		gm.containerD = Obj("containerD", go.transform);
		gm.containerC = Obj("containerC", go.transform);
		gm.hintInfo = go.AddComponent<HintInfo>();
		// The band starts hidden under an active parent.
		gm.band = Obj("band", go.transform, false).AddComponent<Band>();
		gm.band.text = Text("text", gm.band.transform);
		gm.boosterGauge = Obj("boosterGauge", go.transform).AddComponent<BoosterGauge>();
		gm.boosterGauge.gauge = Obj("gauge", gm.boosterGauge.transform).AddComponent<tk2dSlicedSprite>();
		gm.boosterGauge.coin = Sprite("coin", gm.boosterGauge.transform).gameObject;
		gm.clickEffect = Obj("clickEffect", go.transform);
		gm.clickEffect.AddComponent<ParticleSystem>();
		gm.failEffect = Obj("failEffect", go.transform).AddComponent<ParticleSystem>();
		gm.guideSquare = Obj("guideSquare", go.transform, false);
		gm.guideFinger = Obj("guideFinger", go.transform, false);
		// Defaults to the manager's own object. PlayScene points it at the scene's coin
		// afterwards, while TutorialPopup keeps this default.
		gm.myCoin = go.transform;
		return gm;
	}

	#endregion

	/// <summary>
	/// Called by Player.Boot after Engine.Reset. Scene and popup builders go to Scene; pooled
	/// prefabs go to BMPool. The names are the keys the builders are found by.
	/// </summary>
	public static void RegisterAll()
	{
		Scene.Register("PlayScene", PlayScene);
		Scene.Register("MainScene", MainScene);
		Scene.Register("LevelScene", LevelScene);
		Scene.Register("SkinScene", SkinScene);
		Scene.Register("TutorialPopup", TutorialPopup);
		Scene.Register("ClearPopup", ClearPopup);
		Scene.Register("FailPopup", FailPopup);
		Scene.Register("PausePopup", PausePopup);
		Scene.Register("SettingPopup", SettingPopup);
		Scene.Register("UseItemPopup", UseItemPopup);
		Scene.Register("StorePopup", StorePopup);
		Scene.Register("LockedPopup", LockedPopup);
		Scene.Register("HelpPopup", HelpPopup);
		Scene.Register("HowToPlayPopup", HowToPlayPopup);
		Scene.Register("RibbonPopup", RibbonPopup);
		Scene.Register("DailyRewardPopup", DailyRewardPopup);
		// A "name:Method" spec makes a button sending that method, so btnQuit sends OnClickQuit. A
		// bare name sends OnClick.
		Scene.Register("ExitPopup", () => Simple<ExitPopupHandler>("ExitPopup", "Quit the game?", "btnQuit:OnClickQuit", "btnClose:OnClickClose"));
		Scene.Register("EndlessModePopup", () => Simple<EndlessModePopupHandler>("EndlessModePopup", "Endless mode is open!", "button", "btnClose"));
		Scene.Register("GiftPopup", () => Simple<GiftPopupHandler>("GiftPopup", "A gift: a new tile theme!", "button"));

		BMPool.Register("DefaultTile", DefaultTile);
		BMPool.Register("ColorTile", ColorTile);
		BMPool.Register("Point", Point);
		// All three effects are a bare sprite plus one behaviour. The two BMRecycler effects
		// differ only by name.
		BMPool.Register("MoveCoin", () => Effect<MoveCoin>("MoveCoin"));
		BMPool.Register("BoosterHit", () => Effect<BMRecycler>("BoosterHit"));
		BMPool.Register("boosterEff", () => Effect<BMRecycler>("boosterEff"));
		BMPool.Register("SkinWidget", SkinWidget);
		BMPool.Register("LevelWidget", LevelWidget);
	}

	#region scenes

	static GameObject PlayScene()
	{
		GameObject root = Root("PlayScene");
		Transform t = root.transform;
		PlaySceneHandler h = root.AddComponent<PlaySceneHandler>();
		h.gameManager = Manager<GameManager>(t);
		h.playTime = Text("playTime", t);
		h.score = Text("score", t, "0");
		h.speed = Text("speed", t);
		h.bestRecord = Text("bestRecord", t);
		h.sprTimer = Sprite("sprTimer", t);
		h.stars = Stars(t, true);
		// btnStop has a collider but no tk2dUIItem. Player.Items never finds it, so it is neither
		// listed nor clickable with "click".
		h.btnStop = Sprite("btnStop", t).gameObject;
		h.btnStop.AddComponent<BoxCollider>();
		// The hint button's object is named "item_bomb", and that is the name "click" must use.
		h.btnHint = Button("item_bomb", t, root).gameObject;
		h.btnHint.AddComponent<tk2dSprite>();
		h.starMask = Obj("starMask", t);
		h.boosterQuestion = Obj("boosterQuestion", t);
		h.timeQuestion = Obj("timeQuestion", t);
		h.bombQuestion = Obj("bombQuestion", t);
		h.stopCost = Text("stopCost", t);
		h.hintCost = Text("hintCost", t);
		h.myCoin = Coin(t);
		// Replaces the manager's default (its own transform) with the scene's coin.
		h.gameManager.myCoin = h.myCoin.transform;
		// These three are not stored on the handler. Each sends OnClick to the root, with the
		// pressed item passed along as Button's summary describes.
		Button("menuButton", t, root);
		Button("questionButton", t, root);
		Button("booster", t, root);
		return root;
	}

	static GameObject MainScene()
	{
		GameObject root = Root("MainScene");
		Transform t = root.transform;
		root.AddComponent<MainSceneHandler>().myCoin = Coin(t);
		tk2dStretch background = Obj("background", t).AddComponent<tk2dStretch>();
		// Gives the stretch a 10 by 20 renderer to scale, against a camera child of the scene.
		background.gameObject.AddComponent<Renderer>().size = new Vector3(10, 20, 0);
		background.cam = Obj("camera", t).AddComponent<tk2dCamera>();
		foreach (string name in new[] { "btnLevels", "btnEndless", "btnTime", "btnSkin" })
		{
			// Each main-menu button also gets a sprite and a JellyButtonTween bound to its own
			// item.
			tk2dUIItem item = Button(name, t, root);
			item.gameObject.AddComponent<tk2dSprite>();
			item.gameObject.AddComponent<JellyButtonTween>().uiItem = item;
		}
		return root;
	}

	static GameObject LevelScene()
	{
		GameObject root = Root("LevelScene");
		root.AddComponent<LevelSceneHandler>().container = Obj("container", root.transform).transform;
		Button("btnBack", root.transform, root);
		return root;
	}

	static GameObject SkinScene()
	{
		GameObject root = Root("SkinScene");
		Transform t = root.transform;
		SkinSceneHandler h = root.AddComponent<SkinSceneHandler>();
		h.scrollableArea = Obj("scrollableArea", t).AddComponent<tk2dUIScrollableArea>();
		// The container is a child of the scrollable area, so its contents move with the scroll.
		h.container = Obj("container", h.scrollableArea.transform).transform;
		h.skinCount = Text("skinCount", t);
		h.myCoin = Coin(t);
		// Unlike LevelScene's back button, this one sends OnClickBack.
		Button("btnBack", t, root, "OnClickBack");
		return root;
	}

	#endregion

	#region popups

	static GameObject Simple<T>(string name, string text, params string[] buttons) where T : MonoBehaviour, new()
	{
		GameObject root = Root(name);
		root.AddComponent<T>();
		Text("text", root.transform, text);
		foreach (string b in buttons)
		{
			// Only parts[0] and parts[1] are read, so any text after a second colon is ignored.
			string[] parts = b.Split(':');
			Button(parts[0], root.transform, root, parts.Length > 1 ? parts[1] : "OnClick");
		}
		return root;
	}

	static GameObject TutorialPopup()
	{
		GameObject root = Root("TutorialPopup");
		Transform t = root.transform;
		TutorialPopupHandler h = root.AddComponent<TutorialPopupHandler>();
		// The manager is a child of the popup root, as in PlayScene.
		TutorialManager tm = Manager<TutorialManager>(t);
		tm.txtExplain = Text("txtExplain", t);
		tm.finger = Obj("finger", t, false);
		// A single inactive guide sign, parented to the manager's object rather than to
		// containerD.
		tm.guideSign = new[] { Obj("guideSign", tm.transform, false) };
		h.manager = tm;
		h.congrateForm = Obj("congrateForm", t, false);
		h.congrateForm.AddComponent<PopupAnimation>();
		Text("content", h.congrateForm.transform, "Congratulations!");
		Obj("line", h.congrateForm.transform);
		Text("reward", h.congrateForm.transform, "+200");
		// Although nested in the inactive form, btnOK sends OnClick to the popup root.
		Button("btnOK", h.congrateForm.transform, root);
		return root;
	}

	static GameObject ClearPopup()
	{
		GameObject root = Root("ClearPopup");
		ClearPopupHandler h = root.AddComponent<ClearPopupHandler>();
		// Everything but the coin display hangs under the board.
		h.board = Obj("board", root.transform).transform;
		Transform t = h.board;
		h.title = Text("title", t);
		h.txtBest = Text("txtBest", t);
		h.timeOrScore = Counter("timeOrScore", t);
		h.txtScore = Text("txtScore", t);
		h.txtCoin = Counter("txtCoin", t);
		// The coin icon follows the animated coin count as its child.
		Obj("coin", h.txtCoin.transform);
		h.bonus = Text("bonus", t);
		h.progress = Obj("progress", t);
		h.bar = Obj("bar", h.progress.transform).AddComponent<tk2dSlicedSprite>();
		h.giftBox = Sprite("giftBox", h.progress.transform);
		h.giftCoin = Sprite("giftCoin", h.progress.transform).gameObject;
		h.giftText = Text("giftText", h.progress.transform, "+100").gameObject;
		h.particle = Obj("particle", t).AddComponent<ParticleSystem>();
		h.starParent = Obj("starParent", t);
		// The clear popup's stars are the plain kind: one sprite each, no text, shadow or
		// particle.
		h.stars = Stars(h.starParent.transform, false);
		h.crown = Obj("crown", t);
		Sprite("icon", h.crown.transform);
		h.titleCrown = Obj("titleCrown", t);
		// Next, replay and retry are kept as objects on the handler. The close button is not kept.
		h.nextBtn = Button("nextButton", t, root).gameObject;
		h.replayBtn = Button("replayButton", t, root).gameObject;
		h.retryBtn = Button("retryButton", t, root).gameObject;
		Button("closeButton", t, root);
		h.myCoin = Coin(root.transform);
		return root;
	}

	static GameObject FailPopup()
	{
		GameObject root = Root("FailPopup");
		FailPopupHandler h = root.AddComponent<FailPopupHandler>();
		h.timer = Counter("timer", root.transform);
		h.myCoin = Coin(root.transform);
		Button("retryButton", root.transform, root);
		Button("closeButton", root.transform, root);
		return root;
	}

	static GameObject PausePopup()
	{
		GameObject root = Root("PausePopup");
		PausePopupHandler h = root.AddComponent<PausePopupHandler>();
		// The exit button is named btnLevels and carries its own text and icon children.
		h.exitBtn = Button("btnLevels", root.transform, root).gameObject;
		Text("text", h.exitBtn.transform);
		Sprite("icon", h.exitBtn.transform);
		foreach (string name in new[] { "btnResume", "btnSetting", "btnClose" })
			Button(name, root.transform, root);
		return root;
	}

	static GameObject SettingPopup()
	{
		GameObject root = Root("SettingPopup");
		Transform t = root.transform;
		SettingPopupHandler h = root.AddComponent<SettingPopupHandler>();
		// Each toggle sends its own method to the root.
		h.sfx = Toggle("sfx", t, root, "OnToggleSFX");
		h.bgm = Toggle("bgm", t, root, "OnToggleBGM");
		h.noti = Toggle("noti", t, root, "OnToggleNoti");
		h.blind = Toggle("blind", t, root, "OnToggleBlind");
		foreach (string name in new[] { "btnClose", "Tutorial", "Help" })
			Button(name, t, root);
		return root;
	}

	static GameObject UseItemPopup()
	{
		GameObject root = Root("UseItemPopup");
		Transform t = root.transform;
		UseItemPopupHandler h = root.AddComponent<UseItemPopupHandler>();
		h.itemName = Text("itemName", t);
		h.txtExplain = Text("txtExplain", t);
		h.txtQuestion = Text("txtQuestion", t);
		h.txtCost = Text("txtCost", t);
		h.sprItem = Sprite("sprItem", t);
		// This handler's field is spelled mycoin.
		h.mycoin = Coin(t);
		Button("btnBuy", t, root);
		Button("btnClose", t, root);
		return root;
	}

	static GameObject StorePopup()
	{
		GameObject root = Root("StorePopup");
		root.AddComponent<StorePopupHandler>().myCoin = Coin(root.transform);
		// Each amount names both the button and its method: 2100 makes "coin2100", which sends
		// OnClickCoin2100.
		foreach (int coins in new[] { 300, 1000, 2100, 4500, 10000 })
			Button("coin" + coins, root.transform, root, "OnClickCoin" + coins);
		Button("restore", root.transform, root, "OnClickRestore");
		Button("adfree", root.transform, root, "OnClickAdFree");
		Button("btnClose", root.transform, root, "OnClickClose");
		return root;
	}

	static GameObject LockedPopup()
	{
		GameObject root = Root("LockedPopup");
		Transform t = root.transform;
		LockedPopupHandler h = root.AddComponent<LockedPopupHandler>();
		h.title = Text("title", t);
		Sprite("icon", h.title.transform);
		// The text mesh sits on the button object itself, so the handler can relabel the button.
		h.button = Button("button", t, root).gameObject.AddComponent<tk2dTextMesh>();
		h.content = Text("content", t);
		Sprite("lock", h.content.transform);
		h.myCoin = Coin(t);
		Button("btnClose", t, root);
		return root;
	}

	static GameObject HelpPopup()
	{
		GameObject root = Root("HelpPopup");
		HelpPopupHandler h = root.AddComponent<HelpPopupHandler>();
		h.boosterHelp = Text("boosterHelp", root.transform, "Fill the gauge to get a booster.").gameObject;
		h.penaltyHelp = Text("penaltyHelp", root.transform, "A miss drops new tiles.").gameObject;
		h.touchHelp = Text("touchHelp", root.transform, "Touch an empty cell, not a tile.").gameObject;
		Button("btnOK", root.transform, root);
		return root;
	}

	static GameObject HowToPlayPopup()
	{
		GameObject root = Root("HowToPlayPopup");
		root.AddComponent<HowToPlayPopupHandler>().scrollPage = Obj("scrollPage", root.transform).AddComponent<tk2dUIScrollPage>();
		// The page text is a sibling of the scroll page, not inside it.
		Text("page", root.transform, "Touch an empty cell where same tiles meet.");
		Button("btnClose", root.transform, root, "OnClickClose");
		return root;
	}

	static GameObject RibbonPopup()
	{
		GameObject root = Root("RibbonPopup");
		RibbonPopupHandler h = root.AddComponent<RibbonPopupHandler>();
		// The ribbon popup has no buttons; content and level both hang under form.
		h.form = Obj("form", root.transform).transform;
		h.content = Obj("content", h.form).transform;
		h.level = Text("level", h.form);
		return root;
	}

	static GameObject DailyRewardPopup()
	{
		GameObject root = Root("DailyRewardPopup");
		DailyRewardPopupHandler h = root.AddComponent<DailyRewardPopupHandler>();
		h.btnOK = Button("btnOK", root.transform, root).gameObject;
		// Seven day slots, named from i + 1: i = 0 gives "day1" and i = 6 gives "day7". Each has
		// icon, gift, text, check, hover and coin children.
		h.days = Enumerable.Range(0, 7).Select(i => {
			GameObject day = Obj("day" + (i + 1), root.transform);
			Sprite("icon", day.transform);
			Sprite("gift", day.transform);
			Text("text", day.transform);
			foreach (string name in new[] { "check", "hover", "coin" })
				Sprite(name, day.transform);
			return day;
		}).ToArray();
		h.myCoin = Coin(root.transform);
		return root;
	}

	#endregion

	#region prefabs

	static GameObject DefaultTile()
	{
		GameObject root = Root("DefaultTile");
		// Board.SetDefaultTileAlpha finds the sprite with GetComponentInChildren. Only this root
		// carries a tk2dSprite, so this is the one it changes.
		root.AddComponent<tk2dSprite>().color = new Color(1f, 1f, 1f, 0.49019608f);
		DefaultTile tile = root.AddComponent<DefaultTile>();
		tile.circle = Obj("circle", root.transform).AddComponent<Animator>();
		tile.square = Obj("square", root.transform).AddComponent<Animator>();
		return root;
	}

	static GameObject ColorTile()
	{
		GameObject root = Root("ColorTile");
		ColorTile tile = root.AddComponent<ColorTile>();
		tile.sprite = root.AddComponent<tk2dSprite>();
		// ColorTile.SetColor writes the colour index into this mark and shows it only while
		// BLIND_MODE is above 0.
		tile.blindMark = Text("blind", root.transform).gameObject;
		return root;
	}

	static GameObject Point()
	{
		GameObject root = Root("Point");
		// BlockPoint.ShowPoint writes its "+N" into the text mesh on the same object.
		root.AddComponent<BlockPoint>().text = root.AddComponent<tk2dTextMesh>();
		return root;
	}

	static GameObject Effect<T>(string name) where T : MonoBehaviour, new()
	{
		GameObject root = Root(name);
		root.AddComponent<tk2dSprite>();
		root.AddComponent<T>();
		return root;
	}

	static GameObject SkinWidget()
	{
		GameObject root = Root("SkinWidget");
		SkinWidget w = root.AddComponent<SkinWidget>();
		w.txtName = Text("name", root.transform);
		w.icon = Sprite("icon", root.transform);
		// The button sends OnClick to the widget's root, and its text mesh is on the button
		// object.
		w.txtButton = Button("button", root.transform, root).gameObject.AddComponent<tk2dTextMesh>();
		return root;
	}

	static GameObject LevelWidget()
	{
		GameObject root = Root("LevelWidget");
		// The widget root is its own clickable item, sending OnClickLevel to itself, with no
		// separate button child.
		root.AddComponent<BoxCollider>();
		tk2dUIItem item = root.AddComponent<tk2dUIItem>();
		item.sendMessageTarget = root;
		item.SendMessageOnClickMethodName = "OnClickLevel";
		LevelWidget w = root.AddComponent<LevelWidget>();
		w.txtLevel = Text("txtLevel", root.transform);
		w.circle = Sprite("circle", root.transform);
		w.circle_cur = Obj("circle_cur", root.transform);
		w.crown = Obj("crown", root.transform);
		// Level widgets use the plain stars, one sprite each.
		w.stars = Stars(root.transform, false);
		return root;
	}

	#endregion
}

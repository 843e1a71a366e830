// Scene "Game": the canvas with its panels (one per screen), buttons, header, hints, popups and cover.
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// Builds the one canvas that every screen lives on. It reads the restart, ad, social and
    /// analytics managers and the payload from m, so BuildManagers and BuildWorld come first. It
    /// fills the UI fields of m that WireManagers reads. Later siblings on a canvas draw over
    /// earlier ones, which is why the popups and the cover are added last.
    /// </summary>
    static void BuildUI(Managers m, Prefabs p)
    {
        RectTransform canvas = Ui("Canvas", null);
        // The reference size of 1080 by 1920, which each panel repeats.
        canvas.sizeDelta = new Vector2(1080, 1920);
        canvas.gameObject.AddComponent<Canvas>();
        canvas.gameObject.AddComponent<GraphicRaycaster>();
        // The panel manager comes before the panels, so hidden panels wake when first shown.
        m.Panels = canvas.gameObject.AddComponent<PanelManager>();
        // Filled by the local Panel function below and handed to PanelManager once all eight
        // panels exist.
        var panels = new List<PanelManager.Panel>();
        // Each panel lists the UI states it shows in. Only the title passes open, so it is the one
        // panel open and visible at start.
        RectTransform Panel(string name, bool open, params StateUI[] states)
        {
            RectTransform panel = Ui(name, canvas);
            panel.sizeDelta = new Vector2(1080, 1920);
            panels.Add(new PanelManager.Panel { RectTransform = panel, StateUIs = new List<StateUI>(states), isOpen = open, isVisible = open });
            return panel;
        }
        // Kept in a local so the button lambdas below use the manager directly.
        ProgressionManager progression = m.Progression;

        // Title: the title stage's texts and images, and the buttons to the run and the other screens.
        RectTransform title = Panel("TitlePanel", true, StateUI.Title);
        Image logo = Img(title, "Logo", "Logo");
        Image nemesisImage = Img(title, "NemesisImage", "NemesisTitle");
        Text focus = Txt(title, "FocusText", "");
        focus.gameObject.AddComponent<Outline>();
        Text sub = Txt(title, "SubText", "");
        sub.gameObject.AddComponent<Outline>();
        // Only the highest meter text gets its own controller. The focus and sub texts start empty
        // for TitleManager to fill.
        Txt(title, "HighestMeterText", "0m").gameObject.AddComponent<HighestMeterDisplayController>();
        // Play goes through the restart manager rather than straight to the progression manager.
        ButtonController play = Btn(title, "PlayButton", m.Restart.ToRun, StateUI.Title);
        ButtonController shopButton = Btn(title, "ShopButton", To(StateUI.Shop), StateUI.Title);
        // The bulb and its text are children of the shop button, so they move and hide with it.
        Set(shopButton.gameObject.AddComponent<ShopButtonController>(), "buttonSpriteNotification", Spr("ShopNew"), "buttonSpriteInactive", Spr("Shop"),
            "notificationBulb", Img(shopButton.transform, "ShopBulb", "Bulb").gameObject,
            "notificationText", Txt(shopButton.transform, "ShopBulbText", ""), "notificationTextString", "NEW!");
        Btn(title, "SettingsButton", To(StateUI.Settings), StateUI.Title);
        Btn(title, "CreditsButton", To(StateUI.Credits), StateUI.Title);
        // The run state is set to PlayTutorial before the action from To opens the tutorial
        // screen.
        Btn(title, "HowToPlayButton", () => { StateManager.ChangeStateRun(StateRun.PlayTutorial); To(StateUI.Tutorial)(); }, StateUI.Title);
        Btn(title, "LeaderboardsButton", m.Social.ShowLeaderBoards, StateUI.Title);
        Btn(title, "AchievementsButton", m.Social.ShowAchivements, StateUI.Title);
        // One stage per StateTitle, each with its own sprites and strings. Only High has mainColor
        // false, so it alone uses the secondary colours.
        m.Title = Set(title.gameObject.AddComponent<TitleManager>(), "titleStages", new List<TitleManager.TitleStage>
            {
                new TitleManager.TitleStage { StateTitle = StateTitle.Title, NemesisSprite = Spr("NemesisTitle"), PlayButtonSprite = Spr("Play"), FocusString = "!logo", SubString = "", mainColor = true },
                new TitleManager.TitleStage { StateTitle = StateTitle.High, NemesisSprite = Spr("NemesisBeaten"), PlayButtonSprite = Spr("PlayAgain"), FocusString = "New high score!", SubString = "!score", mainColor = false },
                new TitleManager.TitleStage { StateTitle = StateTitle.Over, NemesisSprite = Spr("NemesisWon"), PlayButtonSprite = Spr("PlayAgain"), FocusString = "Game over", SubString = "!score", mainColor = true },
            },
            "playButton", play.GetComponent<Image>(), "nemesisImage", nemesisImage, "logo", logo, "focusText", focus, "subText", sub,
            "mainColor", Color.white, "mainColorOutline", Color.black, "secondaryColor", new Color(1f, 0.85f, 0.2f), "secondaryColorOutline", new Color(0.4f, 0.2f, 0f));

        // Run: pause, hearts, meters, the progress toward the next boss and the short tutorial.
        RectTransform run = Panel("RunPanel", false, StateUI.Run, StateUI.Pause, StateUI.Dead);
        // Pause and resume pass the same PressPauseButton reason, one to StopRun and the other to
        // StartRun.
        Btn(run, "PauseButton", () => progression.StopRun(ProgressionManager.StopType.PressPauseButton), StateUI.Run);
        // The parent for the row of hearts, given to HeartsManager in WireManagers.
        m.HeartsParent = Ui("Hearts", run);
        Set(Txt(run, "MetersText", "0m").gameObject.AddComponent<MetersDisplayController>(), "bossText", "???m");
        RectTransform progressBar = Ui("ProgressBar", run);
        // The bar's progress is shown by a Scrollbar added to the same object.
        Set(progressBar.gameObject.AddComponent<ProgressionBarController>(), "progressBar", progressBar.gameObject.AddComponent<Scrollbar>());
        m.ProgressBar = progressBar.gameObject;
        // The short tutorial starts inactive. WireManagers passes it to ProgressionManager and
        // AB_TestHolder.
        m.TutorialShort = Txt(run, "TutorialShort", "Touch and hold to push the ice away from your friend.").gameObject;
        m.TutorialShort.SetActive(false);

        // PausePanel comes after RunPanel among the canvas children, so it draws over the run
        // panel, which also stays open in Pause.
        RectTransform pause = Panel("PausePanel", false, StateUI.Pause);
        Btn(pause, "ResumeButton", () => progression.StartRun(ProgressionManager.StartType.PressPauseButton), StateUI.Pause);
        // Home leaves through the restart manager, to the title state.
        Btn(pause, "HomeButton", () => m.Restart.ToState(StateUI.Title), StateUI.Pause);
        Btn(pause, "HelpButton", To(StateUI.Tutorial), StateUI.Pause);

        // Dead: revive by watching an ad, or give up (with a high score when beaten, as Health.Kill decides).
        RectTransform dead = Panel("DeadPanel", false, StateUI.Dead);
        // Revive only hands the ad manager a callback that starts the run with ReviveFromAd. The
        // button itself starts nothing.
        Btn(dead, "ReviveButton", () => m.Ad.PlayRewardedAd(Ad.Revive, () => progression.StartRun(ProgressionManager.StartType.ReviveFromAd)), StateUI.Dead);
        // The stop type is chosen at the moment of the press, by what IsHighScore returns then.
        Btn(dead, "GiveUpButton", () => progression.StopRun(progression.IsHighScore()
            ? ProgressionManager.StopType.DieWithHighScore : ProgressionManager.StopType.DieWithoutHighScore), StateUI.Dead);
        // The item popup sits inside the dead panel. Its image starts with no sprite, so
        // Program.Show leaves it out.
        RectTransform itemGet = Ui("ItemGet", dead);
        Set(itemGet.gameObject.AddComponent<ItemGetPopupController>(), "amountText", Txt(itemGet, "ItemGetAmount", ""),
            "itemImage", Img(itemGet, "ItemGetImage", null), "defaultItemRotation", 15f, "rotationAmount", 5f, "rotationFrequency", 0.5f);

        // m.Settings has to be set here, because BuildPopups binds the settings manager's methods
        // later on.
        BuildShop(Panel("ShopPanel", false, StateUI.Shop), p);
        m.Settings = BuildSettings(Panel("SettingsPanel", false, StateUI.Settings), m);

        RectTransform credits = Panel("CreditsPanel", false, StateUI.Credits);
        RectTransform creditsContent = Ui("CreditsContent", credits);
        creditsContent.sizeDelta = new Vector2(1080, 1920);
        // The credits text comes from Credits.txt. Its content rect gets the full screen size
        // above.
        Set(credits.gameObject.AddComponent<CreditsManager>(), "creditsTextFile", Data("Credits.txt"),
            "textUI", Txt(creditsContent, "CreditsText", ""), "content", creditsContent);
        Btn(credits, "CreditsExitButton", To(StateUI.Title), StateUI.Credits);

        RectTransform tutorial = Panel("TutorialPanel", false, StateUI.Tutorial);
        // The page image and text start empty for TutorialManager to fill from the chunks.
        Image page = Img(tutorial, "TutorialImage", null);
        Text pageText = Txt(tutorial, "TutorialText", "");
        // The manager exists before the buttons so that its Next and Back methods can be their
        // actions.
        var tutorialManager = tutorial.gameObject.AddComponent<TutorialManager>();
        ButtonController next = Btn(tutorial, "TutorialNextButton", tutorialManager.Next, StateUI.Tutorial);
        ButtonController back = Btn(tutorial, "TutorialBackButton", tutorialManager.Back, StateUI.Tutorial);
        var chunks = new List<TutorialManager.TutorialChunk>();
        string[] pages =
        {
            "Touch and hold anywhere to place the reticle.",
            "Push the falling ice away before it hits your friend.",
            "A storm boss comes every 100 meters. Burn it with the beam of the reticle.",
            "Collect gems and spend them on upgrades in the shop.",
        };
        // Page i uses the sprite TutorialPage(i + 1), so the four strings need TutorialPage1 to
        // TutorialPage4. Another string needs a sprite with the next number.
        for (int i = 0; i < pages.Length; i++) chunks.Add(new TutorialManager.TutorialChunk { TutorialPanel = Spr("TutorialPage" + (i + 1)), TutorialText = pages[i] });
        // The next button is passed as a RectTransform and the back button as its controller.
        Set(tutorialManager, "tutorialChunks", chunks, "panel", page, "hudText", pageText, "continueButton", Rect(next), "backButton", back);

        // Set on the PanelManager added earlier, with the same list that all eight panels were
        // added to.
        m.Panels = Set(m.Panels, "ease", Ease.OutCubic, "panels", panels);

        // The boss health bar, moved over the boss while it is burnt; hidden (transparent) at first.
        m.HealthBar = Ui("HealthBar", canvas);
        // Each image takes its name and its sprite from the same string, and those names are what
        // WireManagers finds. Alpha 0 hides it, and Program.Show skips transparent images.
        foreach (string part in new[] { "HealthBarOutside", "HealthBarInside" })
            Img(m.HealthBar, part, part).color = new Color(1, 1, 1, 0);

        // The header: the screen's name and, on some screens, the gems.
        Text header = Txt(canvas, "HeaderText", "");
        RectTransform gems = Ui("Gems", canvas);
        Img(gems, "GemIcon", "Gem");
        Set(gems.gameObject.AddComponent<GemDisplayController>(), "text", Txt(gems, "GemsText", "0"));
        // One header for each of the eight UI states the panels use. Gems show only on Title and
        // Shop, and Title and Run have no name.
        m.Header = Set(header.gameObject.AddComponent<HeaderController>(), "gems", gems.gameObject, "headers", new List<HeaderController.Header>
        {
            new HeaderController.Header { StateUI = StateUI.Title, Name = "", Gems = true },
            new HeaderController.Header { StateUI = StateUI.Run, Name = "", Gems = false },
            new HeaderController.Header { StateUI = StateUI.Pause, Name = "Paused", Gems = false },
            new HeaderController.Header { StateUI = StateUI.Dead, Name = "Revive?", Gems = false },
            new HeaderController.Header { StateUI = StateUI.Shop, Name = "Shop", Gems = true },
            new HeaderController.Header { StateUI = StateUI.Settings, Name = "Settings", Gems = false },
            new HeaderController.Header { StateUI = StateUI.Credits, Name = "Credits", Gems = false },
            new HeaderController.Header { StateUI = StateUI.Tutorial, Name = "How to Play", Gems = false },
        });

        // The playable tutorial: hints that stop time until a held touch dismisses them.
        RectTransform tutorialLong = Ui("TutorialLong", canvas);
        m.TutorialLong = tutorialLong.gameObject;
        // The raycaster starts disabled, so the playable tutorial catches no touches until it is
        // enabled.
        tutorialLong.gameObject.AddComponent<GraphicRaycaster>().enabled = false;
        Image holdBar = Img(tutorialLong, "InfoHoldBar", "HoldRing");
        // The hold ring starts at fill 0, so Program.Show leaves it out until it begins to fill.
        holdBar.fillAmount = 0;
        // Five hints, each pairing a key with the message shown for it.
        Set(tutorialLong.gameObject.AddComponent<PlayableTutorialManager>(), "infoBox", Txt(tutorialLong, "InfoText", "").gameObject,
            "progressBar", holdBar.gameObject, "timeScaleFadeDuration", 0.5f, "framesToShowInfoMax", 30, "TutorialInfos", new List<TutorialInfo>
            {
                Hint("reticle", "Touch and hold to grow the reticle. Hold to go on."),
                Hint("hazard", "Push the ice away from your friend! Hold to go on."),
                Hint("heart", "Hearts heal your friend. Steer them down! Hold to go on."),
                Hint("currency", "Gems buy upgrades in the shop. Hold to go on."),
                Hint("bomb", "Bombs blow up everything near them. Keep them away! Hold to go on."),
            });

        // Development builds only: the cheats and their messages.
        RectTransform development = Ui("Development", canvas);
        // Both components sit on one object. DevManager needs the payload from BuildWorld.
        development.gameObject.AddComponent<DevelopmentToggleController>();
        Set(development.gameObject.AddComponent<DevManager>(), "textCheats", Txt(development, "CheatsText", ""),
            "textMessages", Txt(development, "MessagesText", ""), "heartHazard", p.Heart, "payload", m.Payload.gameObject);

        // Uses the popup prefabs made by BuildPopupPrefabs during BuildPrefabs, and m.Settings
        // from above.
        BuildPopups(Ui("Popups", canvas), m, p);

        // The cover is the canvas's last child, so it draws over everything else. It starts
        // inactive.
        Image cover = Img(canvas, "TransitionCover", "Cover");
        cover.gameObject.SetActive(false);
        m.Cover = Rect(cover);
    }

    static void BuildShop(RectTransform shop, Prefabs p)
    {
        // The manager is added first so that UpgradeUpgrade, Next and Back can serve as button
        // actions.
        var manager = shop.gameObject.AddComponent<ShopManager>();
        Image border = Img(shop, "UpgradeIconBorder", "IconBorder");
        ButtonController upgrade = Btn(shop, "UpgradeButton", manager.UpgradeUpgrade, StateUI.Shop);
        // The cost, a gem plus an amount, is a child of the upgrade button and is kept as
        // upgradeCostObject, next to the Max text.
        RectTransform cost = Ui("UpgradeCost", upgrade.transform);
        Img(cost, "UpgradeCostGem", "Gem");
        RectTransform indicator = Ui("UpgradeIndicator", shop);
        // The indicator gets the nub prefab and the full and empty nub sprites, and refers back to
        // the shop manager.
        var indicatorManager = Set(indicator.gameObject.AddComponent<UpgradeIndicatorManager>(), "nub", p.Nub,
            "nubDefault", Spr("NubFull"), "nubEmpty", Spr("NubEmpty"), "shopManager", manager);
        // Both cycle buttons are created inside this call and passed as RectTransforms.
        Set(manager, "upgradeNameText", Txt(shop, "UpgradeName", ""), "upgradeDescriptionText", Txt(shop, "UpgradeDescription", ""),
            "upgradeButtonController", upgrade, "upgradeButtonText", Txt(upgrade.transform, "UpgradeButtonText", ""),
            "upgradeCostText", Txt(cost, "UpgradeCostText", ""), "upgradeCostObject", cost.gameObject,
            "upgradeMaxObject", Txt(upgrade.transform, "UpgradeMax", "Max").gameObject, "upgradeIconBorderImage", border,
            "upgradeIconImage", Img(border.transform, "UpgradeIcon", null), "upgradeIndicatorManager", indicatorManager,
            "CycleRightButton", Rect(Btn(shop, "ShopNextButton", manager.Next, StateUI.Shop)),
            "CycleLeftButton", Rect(Btn(shop, "ShopBackButton", manager.Back, StateUI.Shop)));
        Btn(shop, "ShopExitButton", To(StateUI.Title), StateUI.Shop);
    }

    static SettingsManager BuildSettings(RectTransform settings, Managers m)
    {
        var manager = settings.gameObject.AddComponent<SettingsManager>();
        RectTransform content = Ui("SettingsContent", settings);
        // Makes one settings button with two states: first enabled, with the on tooltip and
        // action, then disabled, with the off ones. Every child and sprite name comes from name,
        // so Music gives MusicButton, MusicIcon, MusicOn and MusicOff.
        SettingsButtonController Toggle(string name, string onTip, string offTip, UnityAction on, UnityAction off)
        {
            GameObject button = Img(content, name + "Button", "SettingsButton").gameObject;
            var controller = button.AddComponent<SettingsButtonController>();
            // The button's action is the controller's Cycle.
            Button(button, controller.Cycle, StateUI.Settings);
            Set(controller, "toolTipText", Txt(button.transform, name + "Tip", ""), "iconImage", Img(button.transform, name + "Icon", name + "On"),
                "slashObject", Img(button.transform, name + "Slash", "Slash").gameObject, "states", new List<SettingsButtonState>
                {
                    new SettingsButtonState { Enabled = true, ToolTip = onTip, Icon = Spr(name + "On"), OnState = Ev(on) },
                    new SettingsButtonState { Enabled = false, ToolTip = offTip, Icon = Spr(name + "Off"), OnState = Ev(off) },
                });
            return controller;
        }
        // Assigned inside the argument list below so the older controllers can be added to the
        // same buttons afterwards.
        SettingsButtonController vibrate, screenshake;
        Set(manager, "versionText", Txt(content, "VersionText", ""), "content", content,
            "musicSettingButtonController", Toggle("Music", "Music on", "Music off", manager.MusicVolumeUnmute, manager.MusicVolumeMute),
            "effectsSettingButtonController", Toggle("Effects", "Effects on", "Effects off", manager.EffectsVolumeUnmute, manager.EffectsVolumeMute),
            "vibrateSettingButtonController", vibrate = Toggle("Vibrate", "Vibration on", "Vibration off", manager.VibrateOn, manager.VibrateOff),
            "screenshakeSettingButtonController", screenshake = Toggle("Screenshake", "Screen shake on", "Screen shake off", manager.ScreenshakeOn, manager.ScreenshakeOff),
            "bugFeedbackReportText", DataText("BugFeedbackReport.txt"), "deleteSaveText", DataText("DeleteSave.txt"),
            "deleteSaveDoubleCheckText", DataText("DeleteSaveDoubleCheck.txt"), "bugFeedbackReportURL", "https://feedback.example/bug-report");
        // The older one-tap toggles, kept on the same buttons; only code calls their Toggle.
        Set(vibrate.gameObject.AddComponent<VibrateButtonController>(), "VibrateOnSprite", Spr("VibrateOn"), "VibrateOffSprite", Spr("VibrateOff"),
            "image", vibrate.transform.Find("VibrateIcon").GetComponent<Image>());
        // Find uses the icon name that Toggle built, the name plus "Icon". Renaming either side
        // leaves Find with nothing and the GetComponent call throws.
        Set(screenshake.gameObject.AddComponent<ShakeButtonController>(), "ShakeOnSprite", Spr("ScreenshakeOn"), "ShakeOffSprite", Spr("ScreenshakeOff"),
            "image", screenshake.transform.Find("ScreenshakeIcon").GetComponent<Image>());

        // This button counts up to 3 presses through TickToDeath. The separate DeleteSaveButton
        // below calls DeleteSave directly.
        GameObject delete = Img(content, "DeleteButton", "Delete").gameObject;
        var deleteController = delete.AddComponent<DeleteButtonController>();
        Button(delete, deleteController.TickToDeath, StateUI.Settings);
        Set(deleteController, "buttonIcon", Spr("Delete"), "buttonBlank", Spr("DeleteBlank"), "counterText", Txt(delete.transform, "DeleteCounter", ""),
            "buttonImage", delete.GetComponent<Image>(), "settingsManager", manager, "amountOfPresses", 3);
        Btn(content, "DeleteSaveButton", manager.DeleteSave, StateUI.Settings);
        Btn(content, "BugReportButton", manager.PromptBugFeedbackReport, StateUI.Settings);
        // The privacy button calls PromptGDPR on the analytics manager.
        Btn(content, "PrivacyButton", m.Analytics.PromptGDPR, StateUI.Settings);
        Btn(settings, "SettingsExitButton", To(StateUI.Title), StateUI.Settings);
        return manager;
    }

    // Popup prefabs: the popup (fade and sliding inner), the box with its buttons, and the contents.
    static void BuildPopupPrefabs(Managers m, Prefabs p)
    {
        RectTransform popup = Ui("Popup", null);
        // The popup prefab holds a Fade image and an Inner rect, animated over 0.3 with an
        // OutCubic ease.
        Set(popup.gameObject.AddComponent<PopupController>(), "fade", Img(popup, "Fade", null), "inner", Ui("Inner", popup),
            "time", 0.3f, "ease", Ease.OutCubic);
        p.Popup = Prefab(popup.gameObject);

        RectTransform box = Ui("PopupBox", null);
        // The box's fields are assigned directly rather than through Set.
        var boxController = box.gameObject.AddComponent<PopupBoxController>();
        boxController.HeaderText = Txt(box, "PopupHeader", "");
        boxController.Content = Ui("PopupContent", box).gameObject;
        // Accept's text is made inside its button. The decline button is kept both as its text and
        // as DeclineButton.
        boxController.AcceptText = Txt(Btn(box, "AcceptButton", boxController.Accept).transform, "AcceptText", "");
        ButtonController decline = Btn(box, "DeclineButton", boxController.Decline);
        boxController.DeclineText = Txt(decline.transform, "DeclineText", "");
        boxController.DeclineButton = decline.gameObject;
        p.PopupBox = Prefab(box.gameObject);

        p.PopupText = Prefab(Txt(null, "PopupText", "").gameObject);
        // The privacy content is a text with its own controller, whose Content is that text's
        // rect, plus a button that opens the privacy policy.
        Text privacy = Txt(null, "PrivacyText", "");
        InfoPopupController info = Set(privacy.gameObject.AddComponent<InfoPopupController>(), "text", privacy);
        info.Content = Rect(privacy);
        Btn(privacy.transform, "PrivacyPolicyButton", m.Analytics.OpenPrivacyPolicy);
        p.PrivacyText = Prefab(privacy.gameObject);
    }

    static void BuildPopups(RectTransform popups, Managers m, Prefabs p)
    {
        // Packs one popup's settings. HasDecline is true only when decline is non-null, and
        // listeners are added only for actions that are not null.
        PopupManager.Content Popup(GameObject content, string header, string accept, bool acceptCloses, UnityAction onAccept,
            string decline, bool declineCloses, UnityAction onDecline)
        {
            var popup = new PopupManager.Content
            {
                Background = Spr("PopupFade"), PopupBoxPrefab = p.PopupBox, PopupBoxContentPrefab = content, HeaderText = header,
                AcceptText = accept, AcceptCloses = acceptCloses, HasDecline = decline != null, DeclineText = decline, DeclineCloses = declineCloses
            };
            if (onAccept != null) popup.OnAccept.AddListener(onAccept);
            if (onDecline != null) popup.OnDecline.AddListener(onDecline);
            return popup;
        }
        var list = new List<PopupManager.Content>();
        // Ten default entries let the slots below be set by index. Slots 0 and 4 to 7 stay
        // default.
        for (int i = 0; i < 10; i++) list.Add(new PopupManager.Content());
        GameAnalyticsManager analytics = m.Analytics;
        SettingsManager settings = m.Settings;
        // 1: analytics consent (declining closes it only when there was no consent yet); 2: the restart
        // that revoking consent needs; 3: the bug report link; 8 and 9: deleting the save.
        list[1] = Popup(p.PrivacyText, "Privacy", "Accept", true, analytics.AcceptGDPR, "Decline", false, analytics.DeclineGDPR);
        list[2] = Popup(p.PopupText, "Restart", "Restart", false, analytics.RestartGDPR, "Cancel", true, null);
        list[3] = Popup(p.PopupText, "Bug Report", "Open", true, settings.OpenBugFeedbackReport, "Cancel", true, null);
        // Delete Save's accept calls DeleteSaveDoubleCheck. Only the second popup's accept calls
        // WipeSave.
        list[8] = Popup(p.PopupText, "Delete Save", "Delete", true, settings.DeleteSaveDoubleCheck, "Cancel", true, null);
        list[9] = Popup(p.PopupText, "Are You Sure?", "Delete", true, settings.WipeSave, "Cancel", true, null);
        // The manager gets the list, the popup prefab and an empty list of controllers.
        PopupManager manager = popups.gameObject.AddComponent<PopupManager>();
        manager.Popups = list;
        Set(manager, "popupPrefab", p.Popup);
        manager.PopupControllers = new List<PopupController>();
    }
}

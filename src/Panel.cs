/*
 * Builds the mod's own interface: a top-bar button, a window behind it and the cathedral offer in
 * the build phase. The button is added once the UI scope is ready. It toggles a window with the
 * three choice toggles, the offer text and button, and a payment status line. The window and its
 * widgets live in static fields that are null while it is closed. `_build` follows the build
 * interface through hooks on its `OnEnable` and `OnDisable`. `Redraw` recomputes everything from
 * the local island after phase changes, choices, offers and each show or hide of the build
 * interface.
 */
using System;
using DiceKingdoms.Game;
using DiceKingdoms.Interface;
using MelsaNex.ModCore;
using MelsaNex.ModCore.Tools;
using MelsaNex.UiKit;
using MelsaNex.UiKit.Custom;
using MelsaNex.UiKit.Native;
using MatchPhase = MelsaNex.ModCore.MatchPhase;

namespace MelsaNex.Upkeep;

/// <summary>
/// The button at the top, the own window behind it and the offer of the cathedrals in the build phase.
/// </summary>
internal static class Panel
{
    private static UiScope? _ui;
    private static TopBarButtonHandle? _button;
    private static UiWindow? _window;
    private static UiButton? _offer;
    private static UiText? _offerText;
    private static UiText? _status;
    private static BuildInterface? _build;

    internal static void Install(UiScope ui, Patcher patcher)
    {
        _ui = ui;
        // The button is added only once the scope is ready, and `Refresh` then hides it at once if
        // the rule is off.
        _ui?.WhenReady(s =>
        {
            _button = s.Native.TopBar.AddIconButton("food", Tx.T("panel.tooltip"), Toggle, 21);
            Refresh();
        });
        ModCore.ModCore.Texts.LanguageChanged += () =>
        {
            _button?.SetTooltip(Tx.T("panel.tooltip"));
            // An open window is closed and rebuilt so its texts use the new language; `Toggle`
            // reopens it only if `OnClose` has already cleared `_window`.
            if (_window != null) { _window.Close(); Toggle(); }
        };
        ModCore.ModCore.Match.Started += Refresh;
        ModCore.ModCore.Match.Ended += Refresh;
        // A new phase can change whether offering is allowed, so the window redraws as well.
        ModCore.ModCore.Match.PhaseEntered += _ => { Refresh(); Redraw(); };

        // The build interface is the place of the cathedral button, patched through ModCore.
        patcher.Patch(typeof(BuildInterface), "OnEnable", typeof(Panel), null, nameof(BuildShown));
        patcher.Patch(typeof(BuildInterface), "OnDisable", typeof(Panel), null, nameof(BuildHidden));
    }

    /// <summary>
    /// Keeps the shown build interface, so `Offer` can plan into its data and `Redraw` can enable
    /// the offer button.
    /// </summary>
    public static void BuildShown(BuildInterface __instance)
    {
        _build = __instance;
        Redraw();
    }

    public static void BuildHidden(BuildInterface __instance)
    {
        // Native pointers are compared, so hiding some other build interface does not clear the
        // one still shown.
        if (_build != null && __instance != null && _build.Pointer == __instance.Pointer)
            _build = null;
        Redraw();
    }

    internal static void Refresh()
    {
        var on = Upkeep.On;
        _button?.SetVisible(on);
        // A window left open while the rule is switched off is closed.
        if (!on) _window?.Close();
    }

    private static void Toggle()
    {
        // A second click on the button closes the window instead of opening another one.
        if (_window != null) { _window.Close(); return; }
        if (!Upkeep.On) return;

        _window = _ui?.Custom.Window(w =>
        {
            w.Title(Tx.T("panel.title")).Size(520f, 470f).Position(60f, 80f).Draggable().Closable();
            // Clearing the widget fields makes `Redraw` skip them until the window is built again.
            w.OnClose(() => { _window = null; _offer = null; _status = null; _offerText = null; });
            w.Body.Paragraph(Tx.T("panel.help"));
            w.Body.Toggle(Tx.T("panel.payTowers", Upkeep.TowerFood), Choices.PayTowers.Value, v => Choose(() => Choices.PayTowers.Value = v));
            w.Body.Toggle(Tx.T("panel.payLighthouses", Upkeep.LighthouseCost), Choices.PayLighthouses.Value, v => Choose(() => Choices.PayLighthouses.Value = v));
            w.Body.Toggle(Tx.T("panel.towersFirst"), Choices.TowersFirst.Value, v => Choose(() => Choices.TowersFirst.Value = v));
            w.Body.Separator();
            _offerText = w.Body.Paragraph("");
            _offer = w.Body.Button(Tx.T("panel.offer"), Offer);
            w.Body.Separator();
            _status = w.Body.Paragraph("");
        });
        Redraw();
    }

    /// <summary>Applies a choice; the setting's change event publishes it, the window only redraws.</summary>
    private static void Choose(Action set)
    {
        set();
        Redraw();
    }

    /// <summary>
    /// Plans every cathedral of the own island in the build phase.
    /// </summary>
    private static void Offer()
    {
        try
        {
            var data = _build?.Data;
            // Nothing is planned outside the build phase or while no build interface is shown.
            if (data == null || ModCore.ModCore.Match.Phase != MatchPhase.Build) return;
            var offered = 0;
            foreach (var cell in Upkeep.Cathedrals(data.Island))
                if (ModCore.ModCore.BuildActions.Plan(data, 0, cell)) offered++;
            _build?.RefreshButtons();
            Plugin.Logger.LogInfo($"offering: {offered} Cathedral(s)");
        }
        catch (Exception e) { Plugin.Logger.LogWarning("offering: " + e.Message); }
        // The window redraws even after a failed attempt, so the button state matches the island.
        Redraw();
    }

    private static void Redraw()
    {
        if (_window == null) return;
        var island = ModCore.ModCore.Players.Local?.Island;
        var have = Upkeep.Cathedrals(island).Count;
        var offered = Upkeep.OfferedForNextHarvest(island);
        // With 2 cathedrals and 2 already offered, `have > offered` is false and the button is
        // disabled.
        var canOffer = _build != null && ModCore.ModCore.Match.Phase == MatchPhase.Build && have > offered;
        // With no cathedral the text says so. With some already offered it shows offered of have.
        // Otherwise it explains the offer with its gold cost.
        if (_offerText != null)
            _offerText.Value = have == 0 ? Tx.T("panel.noCathedral")
                : offered > 0 ? Tx.T("panel.offered", offered, have)
                : Tx.T("panel.offerHelp", Upkeep.OfferGold, have);
        _offer?.Interactable(canOffer);
        if (_status != null)
        {
            // While `paying` is false, the rule takes effect from the next turn, so no unpaid
            // counts are shown.
            var (towers, lighthouses, paying) = Upkeep.Unpaid(island);
            _status.Value = !paying ? Tx.T("panel.fromNextTurn")
                : towers + lighthouses == 0 ? Tx.T("panel.allPaid")
                : Tx.T("panel.unpaid", towers, lighthouses);
        }
    }
}

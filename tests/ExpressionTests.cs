/*
 * Checks facial expressions of a body wearing skin index 2 by reading blend-shape weights on its
 * HuntressMesh after simulated time passes. Each test boots afresh, triggers damage, death, heals,
 * items or game events, waits in 0.05-second steps and reads weights, where 100 and 0 mark a face
 * as shown or not.
 */
using System;
using System.Linq;
using RoR2;
using UnityEngine;
using Xunit;

public class ExpressionTests
{
    private static (CharacterBody body, Transform model) SpawnSeia()
    {
        CharacterBody body = Game.Spawn("HuntressBody", 2);
        Host.Wait(0.05f);
        return (body, Host.Model(body));
    }

    /// <summary>
    /// Every listed key must hold the same weight, compared to two decimal places.
    /// </summary>
    private static void AssertFace(Transform model, float weight, params string[] keys) =>
        Assert.All(keys, key => Assert.Equal(weight, Host.Weight(model, key), 2));

    [Fact]
    public void HitShowsItsFaceThenTheCombatFaceUntilOutOfCombat()
    {
        Host.Boot();
        var (body, model) = SpawnSeia();
        body.healthComponent.TakeDamage(10);
        // Reads come 0.25 s, 0.85 s and 5.85 s after the hit: the hit face is on at the first, has
        // handed over to the combat face by the second, and that is gone by the third.
        Host.Wait(0.25f);
        AssertFace(model, 100, "HighBlink", "BrowAngry", "MouthHurt");
        Host.Wait(0.6f);
        AssertFace(model, 0, "HighBlink", "MouthHurt");
        AssertFace(model, 100, "BrowAngry", "MouthMinorGrimace");
        Host.Wait(5f);
        AssertFace(model, 0, "BrowAngry", "MouthMinorGrimace");
    }

    [Fact]
    public void DeathHoldsItsFaceAgainstALaterHit()
    {
        Host.Boot();
        var (body, model) = SpawnSeia();
        body.healthComponent.TakeDamage(1000);
        Host.Wait(1f);
        // The body died a second earlier; a 1-point hit now must leave the death face on and bring
        // no hit face.
        body.healthComponent.TakeDamage(1);
        Host.Wait(0.25f);
        AssertFace(model, 100, "EyesDead", "Mouth▲");
        AssertFace(model, 0, "HighBlink", "MouthHurt");
    }

    [Fact]
    public void LowHealthFaceShowsAtAQuarterOfCombinedHealth()
    {
        Host.Boot();
        var (body, model) = SpawnSeia();
        // The two hits differ by half a point so they bracket the quarter mark: the first leaves
        // combined health above it, the second brings it to the mark.
        body.healthComponent.TakeDamage(67);
        Host.Wait(1f);
        AssertFace(model, 0, "EyesInjured", "BrowLower");
        body.healthComponent.TakeDamage(0.5f);
        Host.Wait(1f);
        AssertFace(model, 100, "EyesInjured", "BrowLower", "MouthMinorGrimace");
    }

    [Fact]
    public void BlinkPlaysEveryFewSecondsUnlessAnOverlappingFacePlays()
    {
        Host.Boot();
        var (body, model) = SpawnSeia();
        // Samples LowBlink every 0.05 s for 140 steps, 7 seconds in all, and keeps the largest
        // weight, so one full blink anywhere in that span passes.
        float MostBlink() => Enumerable.Range(0, 140).Select(_ =>
        {
            Host.Wait(0.05f);
            return Host.Weight(model, "LowBlink");
        }).Max();
        Assert.Equal(100, MostBlink(), 2);
        body.healthComponent.TakeDamage(80);
        Host.Wait(1f);
        Assert.Equal(0, MostBlink());
    }

    [Fact]
    public void ItemFaceSetsTier3Apart()
    {
        Host.Boot();
        var (tier1Body, tier1Model) = SpawnSeia();
        var (tier3Body, tier3Model) = SpawnSeia();
        // One body gets a tier-1 item and the other a tier-3 item; the tier-3 body must show only
        // its own face set.
        tier1Body.GetComponent<Inventory>().GiveItem(ItemCatalog.FindItemIndex("Syringe"));
        tier3Body.GetComponent<Inventory>().GiveItem(ItemCatalog.FindItemIndex("Behemoth"));
        Host.Wait(0.25f);
        AssertFace(tier1Model, 100, "HighBlinkHalf", "BrowRaise", "MouthSmile");
        AssertFace(tier3Model, 100, "EyesBewildered", "BrowAngryLow", "MouthOwOOpen");
        AssertFace(tier3Model, 0, "HighBlinkHalf", "BrowRaise", "MouthSmile");
    }

    [Fact]
    public void HeavyHealFaceNeedsItsThresholds()
    {
        Host.Boot();
        var (body, model) = SpawnSeia();
        var (shielded, shieldedModel) = SpawnSeia();
        // Heals are fractions of full health: 39% brings no face and 40% does, so the heavy-heal
        // mark lies between them.
        body.healthComponent.Heal(0.39f * body.healthComponent.fullHealth);
        Host.Wait(0.1f);
        AssertFace(model, 0, "EyesApologetic");
        body.healthComponent.Heal(0.4f * body.healthComponent.fullHealth);
        Host.Wait(0.25f);
        AssertFace(model, 100, "EyesApologetic", "BrowsSadLow", "MouthOwO");
        // Base health below 60% of combined health: no heal is heavy enough.
        shielded.healthComponent.fullShield = 100;
        shielded.healthComponent.Heal(shielded.healthComponent.fullHealth);
        Host.Wait(0.25f);
        AssertFace(shieldedModel, 0, "EyesApologetic");
    }

    [Theory]
    [InlineData("shrine", "EyesUnamused", "BrowsLower", "MouthFrown")]
    [InlineData("level", "EyesPlus", "BrowRaise", "MouthOwO")]
    [InlineData("holdout", "EyesPlus", "BrowRaise", "MouthOwO")]
    [InlineData("Mithrix", "EyesPlus", "BrowRaise", "MouthOwO")]
    public void EventFaces(string gameEvent, params string[] face)
    {
        Host.Boot();
        var (body, model) = SpawnSeia();
        var (other, otherModel) = SpawnSeia();
        Action raise = gameEvent switch
        {
            "shrine" => () => Game.FailShrineOfChance(body),
            "level" => body.LevelUp,
            "holdout" => Game.ChargeHoldoutZone,
            _ => Game.DefeatMithrix
        };
        raise();
        Host.Wait(0.25f);
        AssertFace(model, 100, face);
        // Only the holdout and Mithrix events show the face on the other body too, and every face
        // is gone 1.75 s after the event.
        AssertFace(otherModel, gameEvent == "holdout" || gameEvent == "Mithrix" ? 100 : 0, face);
        Host.Wait(1.5f);
        AssertFace(model, 0, face);
    }
}

/*
 * Boots the game with the plugins and checks the appended skin: its definition on the body and
 * lobby controllers, the shaders its materials end up with, its name string, the warnings logged
 * when a part it needs is missing, and how a model wearing it looks in a run and on the lobby
 * mannequin. Models are inspected through Transform.Find paths under the armature, and bone lists,
 * positions, scales and blend-shape weights are compared exactly or to three decimals. Skin index
 * 2 is the appended skin throughout, while skins 0 and 1 must stay unchanged.
 */
using System.Linq;
using MwSkinAdditions;
using RoR2;
using RoR2.ContentManagement;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Xunit;

public class SkinTests
{
    /// <summary>
    /// Armature paths below the model; Find splits them on '/' and walks one child name per part.
    /// </summary>
    private const string Pelvis = "HuntressArmature/ROOT/base/pelvis", Chest = "HuntressArmature/ROOT/base/stomach/chest";

    [Fact]
    public void SkinIsAppendedToTheBodyAndLobbyControllers()
    {
        Host.Boot();
        foreach (ModelSkinController controller in new[] { Host.BodyController, Host.LobbyController })
        {
            // The appended skin comes after the two existing ones and builds on the one at index
            // 1.
            Assert.Equal(3, controller.skins.Length);
            SkinDef skin = controller.skins[2];
            Assert.Equal("DefSeiaHuntress", skin.name);
            Assert.Equal(new[] { controller.skins[1] }, skin.baseSkins);
            Assert.Same(controller.gameObject, skin.rootObject);
            Assert.Equal("DefSeiaHuntressIcon", skin.icon.name);
            SkinDefParams skinParams = skin.skinDefParams;
            Assert.Equal(12, skinParams.rendererInfos.Length);
            Assert.All(skinParams.rendererInfos, info => Assert.Same(controller.transform, info.renderer.GetComponentInParent<ModelSkinController>().transform));
            Assert.Equal(new[] { "SeiaMesh", null }, skinParams.meshReplacements.Select(m => m.mesh ? m.mesh.name : null));
            Assert.Equal(5, skinParams.gameObjectActivations.Length);
            // Each activation spawns its prefab on the model, and none of the prefabs is active in
            // the hierarchy itself.
            Assert.All(skinParams.gameObjectActivations, a => Assert.True(a.spawnPrefabOnModelObject && !a.prefab.activeInHierarchy));
            // Four prefabs insert bones, matching the four insertions checked in AssertWearsSeia,
            // and the third carries the collider links.
            Assert.Equal(4, skinParams.gameObjectActivations.Count(a => a.prefab.GetComponent<InsertBones>()));
            Assert.NotNull(skinParams.gameObjectActivations[2].prefab.GetComponent<AddDynamicColliders>());
            Assert.Empty(skinParams.lightReplacements);
            Assert.Empty(skinParams.minionSkinReplacements);
            Assert.Empty(skinParams.projectileGhostReplacements);
        }
    }

    [Fact]
    public void BundleMaterialsTakeTheGameShaders()
    {
        Host.Boot();
        Shader standard = Addressables.LoadAssetAsync<Shader>("RoR2/Base/Shaders/HGStandard.shader").WaitForCompletion();
        Shader cloudRemap = Addressables.LoadAssetAsync<Shader>("RoR2/Base/Shaders/HGCloudRemap.shader").WaitForCompletion();
        CharacterModel.RendererInfo[] infos = Host.BodyController.skins[2].skinDefParams.rendererInfos;
        // Shaders are listed in renderer-info order, with null where an info has no default
        // material; the lobby skin must use the very same material objects.
        Assert.Equal(new[] { standard, null, cloudRemap, cloudRemap, cloudRemap, cloudRemap, cloudRemap, cloudRemap, cloudRemap, cloudRemap, cloudRemap, standard },
            infos.Select(info => info.defaultMaterial ? info.defaultMaterial.shader : null));
        Assert.Equal(infos.Select(info => info.defaultMaterial), Host.LobbyController.skins[2].skinDefParams.rendererInfos.Select(info => info.defaultMaterial));
    }

    [Fact]
    public void SkinNameTokenReadsSeiaAfterTheGameStrings()
    {
        Host.Boot();
        // The skin token resolves while the game's own token still reads Huntress, so the added
        // strings leave the game's strings alone.
        Assert.Equal("Seia", Language.GetString(Host.BodyController.skins[2].nameToken));
        Assert.Equal("Huntress", Language.GetString("HUNTRESS_BODY_NAME"));
    }

    /// <summary>
    /// Each case removes one part before the plugins load; bodySkins and lobbySkins are 2 where
    /// that controller got no skin and 3 where it did, so a missing SurvivorDef stops only the
    /// lobby skin and a missing renderer only the body skin.
    /// </summary>
    [Theory]
    [InlineData("body", 2, 2, "Failed to add \"DefSeiaHuntress\" skin because \"HuntressBody\" doesn't exist")]
    [InlineData("ModelLocator", 2, 2, "Failed to add \"DefSeiaHuntress\" skin to \"HuntressBody\" because it doesn't have \"ModelLocator\" component")]
    [InlineData("ModelSkinController", 2, 2, "Failed to add \"DefSeiaHuntress\" skin to \"HuntressBody\" because it doesn't have \"ModelSkinController\" component")]
    [InlineData("SurvivorDef", 3, 2, "Failed to add \"DefSeiaHuntress\" lobby skin to \"HuntressBody\" because SurvivorDef doesn't exist")]
    [InlineData("Quad Cluster 3", 2, 3, "Failed to add \"DefSeiaHuntress\" skin to \"HuntressBody\"\n[Warning:SeiaHuntress] Field causing issue: Renderer Infos, element: 7\n[Warning:SeiaHuntress] There is no renderer with the name \"Quad Cluster 3\"")]
    public void MissingPartsAreReportedAndThatSkinIsNotAdded(string missing, int bodySkins, int lobbySkins, string warning)
    {
        // Captured inside the callback, before the part is removed, so the asserts can still reach
        // both controllers afterwards.
        ModelSkinController bodyController = null, lobbyController = null;
        string log = Host.Boot(() =>
        {
            (bodyController, lobbyController) = (Host.BodyController, Host.LobbyController);
            GameObject prefab = bodyController.GetComponentInParent<CharacterBody>().gameObject;
            switch (missing)
            {
                case "body": prefab.name = "RenamedBody"; break;
                case "ModelLocator": Object.Destroy(prefab.GetComponent<ModelLocator>()); break;
                case "ModelSkinController": Object.Destroy(bodyController); break;
                case "SurvivorDef": ContentManager.survivorDefs = new SurvivorDef[0]; break;
                // Any other value names a renderer below the body prefab, whose GameObject is
                // destroyed.
                default: Object.Destroy(prefab.GetComponentsInChildren<Renderer>(true).Single(r => r.name == missing).gameObject); break;
            }
        });
        // Line endings become \n first so the match works on any platform; the warning must also
        // end a line.
        Assert.Contains("[Warning:SeiaHuntress] " + warning + "\n", log.Replace("\r\n", "\n"));
        Assert.Equal(bodySkins, bodyController.skins.Length);
        Assert.Equal(lobbySkins, lobbyController.skins.Length);
    }

    [Fact]
    public void WearingTheSkinInARunAndOnTheMannequin()
    {
        Host.Boot();
        // The run body and the mannequin both wear skin index 2; the skin 0 body below must get no
        // expression controller.
        CharacterBody body = Game.Spawn("HuntressBody", 2);
        GameObject mannequin = Game.SelectSkin("HuntressBody", 2);
        Host.Wait(0.1f);
        AssertWearsSeia(Host.Model(body), Host.BodyController.skins[2]);
        AssertWearsSeia(mannequin.GetComponentInChildren<CharacterModel>().transform, Host.LobbyController.skins[2]);
        Assert.NotNull(body.GetComponent<ExpressionController>());
        Assert.NotNull(mannequin.GetComponent<ExpressionController>());
        Assert.Null(Game.Spawn("HuntressBody", 0).GetComponent<ExpressionController>());
    }

    private static void AssertWearsSeia(Transform model, SkinDef skin)
    {
        var mesh = model.Find("HuntressMesh").GetComponent<SkinnedMeshRenderer>();
        Assert.Same(skin.skinDefParams.rendererInfos[0].defaultMaterial, mesh.sharedMaterial);
        Assert.Equal("SeiaMesh", mesh.sharedMesh.name);
        Assert.Equal("HuntressScarfMesh", model.Find("HuntressScarfMesh").GetComponent<SkinnedMeshRenderer>().sharedMesh.name);
        foreach (SkinDefParams.GameObjectActivation activation in skin.skinDefParams.gameObjectActivations)
        {
            // The activation's target is found by its path from the skin's root object, and the
            // spawned instance as that target's child named after the prefab.
            Transform instance = model.Find(Util.BuildPrefabTransformPath(skin.rootObject.transform, activation.gameObject.transform)).Find(activation.prefab.name);
            Assert.Equal(activation.localPosition, instance.localPosition);
            Assert.Equal(activation.localScale, instance.localScale);
            Quaternion rotation = Quaternion.Euler(activation.localRotation);
            Assert.Equal(new[] { rotation.x, rotation.y, rotation.z, rotation.w }, new[] { instance.localRotation.x, instance.localRotation.y, instance.localRotation.z, instance.localRotation.w });
        }
        foreach (string renderer in new[] { "HuntressMesh", "HuntressScarfMesh" })
        {
            Transform[] bones = model.Find(renderer).GetComponent<SkinnedMeshRenderer>().bones;
            // 25 bones plus the four inserted runs of 114, 50, 43 and 43 give 275, on both the
            // body mesh and the scarf.
            Assert.Equal(25 + 114 + 50 + 43 + 43, bones.Length);
            AssertInsertedAfter(bones, model, Pelvis + "/thigh.r/calf.r/foot.r/toe.r", Pelvis + "/PelvisAdditions", 114);
            AssertInsertedAfter(bones, model, Chest + "/head", Chest + "/head/HeadAdditions", 50);
            AssertInsertedAfter(bones, model, Chest + "/upper_arm.l/lower_arm.l/hand.l/thumb.1.l/thumb.2.l", Chest + "/upper_arm.l/lower_arm.l/hand.l/HandLAdditions", 43);
            AssertInsertedAfter(bones, model, Chest + "/upper_arm.r/lower_arm.r/hand.r/thumb.1.r/thumb.2.r", Chest + "/upper_arm.r/lower_arm.r/hand.r/HandRAdditions", 43);
        }
        // Exactly one link, tying the hairback bone to the stomach collider.
        var link = model.GetComponentInChildren<AddDynamicColliders>().links.Single();
        Assert.Same(model.Find(Chest + "/head/HeadAdditions/hairback"), link.bone);
        Assert.Same(model.Find("HuntressArmature/ROOT/base/stomach/StomachAdditions"), link.collider);
    }

    private static void AssertInsertedAfter(Transform[] bones, Transform model, string afterPath, string instancePath, int count)
    {
        // Example: with the afterPath bone at index 10 and count 114, bones 11 to 124 must equal
        // newBones in order.
        int after = System.Array.IndexOf(bones, model.Find(afterPath));
        Transform instance = model.Find(instancePath);
        Assert.Equal(instance.GetComponent<InsertBones>().newBones, bones.Skip(after + 1).Take(count));
        // Each of those bones is either the inserted instance itself or lies below it with no
        // nearer InsertBones between.
        Assert.All(bones.Skip(after + 1).Take(count), bone => Assert.Same(instance, bone == instance ? bone : bone.GetComponentInParent<InsertBones>().transform));
    }

    [Fact]
    public void ArmBonesTakeTheirOffsetsInTheirContextsOnly()
    {
        Host.Boot();
        // The run body and the mannequin wear skin 2, while the third body wears skin 1 and must
        // keep the default scale.
        Transform run = Host.Model(Game.Spawn("HuntressBody", 2));
        Transform lobby = Game.SelectSkin("HuntressBody", 2).GetComponentInChildren<CharacterModel>().transform;
        Transform other = Host.Model(Game.Spawn("HuntressBody", 1));
        foreach (Transform model in new[] { run, lobby })
        {
            Assert.Equal(Vector3.one * 0.74f, model.Find(Chest + "/upper_arm.l").localScale);
            Assert.Equal(new Vector3(-0.0238f, 0.081f, -0.089f), model.Find(Chest + "/upper_arm.l").localPosition);
            Assert.Equal(new Vector3(1f, 1.19f, 1f), model.Find(Chest + "/upper_arm.l/lower_arm.l").localScale);
            Assert.Equal(Vector3.one * 0.78f, model.Find(Chest + "/upper_arm.r/lower_arm.r/hand.r").localScale);
            Assert.Equal(Vector3.one * 0.74f, model.Find(Chest + "/upper_arm.r").localScale);
        }
        // The right upper arm moves only on the mannequin, to the left arm's offset with x and z
        // negated; in the run it stays at zero.
        Assert.Equal(Vector3.zero, run.Find(Chest + "/upper_arm.r").localPosition);
        Assert.Equal(new Vector3(0.0238f, 0.081f, 0.089f), lobby.Find(Chest + "/upper_arm.r").localPosition);
        Assert.Equal(Vector3.one, other.Find(Chest + "/upper_arm.r").localScale);
    }

    [Fact]
    public void DressShapesFollowTheThighs()
    {
        Host.Boot();
        Transform model = Host.Model(Game.Spawn("HuntressBody", 2));
        Host.Wait(0.05f);
        // With the thigh at rest the forward shape is 0; the sideways weight is kept to show that
        // raising the leg forward changes it as well.
        Assert.Equal(0, Host.Weight(model, "RDressForwardCorrection"));
        float sideways = Host.Weight(model, "RDressSidewaysCorrection");
        // The right leg raised forward: its angle 0 lies at 65 / 95 of the range -65..30.
        model.Find(Pelvis + "/thigh.r").localRotation = Quaternion.Euler(90, 0, 0);
        Host.Wait(0.05f);
        Assert.Equal(100f * 65 / 95, Host.Weight(model, "RDressForwardCorrection"), 3);
        // The left thigh is still at rest with weight 0, so the combined shape stays 0 too.
        Assert.Equal(0, Host.Weight(model, "DressForwardCombinedCorrection"));
        Assert.NotEqual(sideways, Host.Weight(model, "RDressSidewaysCorrection"));
        // Both legs raised: the combined shape takes the smaller weight.
        model.Find(Pelvis + "/thigh.l").localRotation = Quaternion.Euler(120, 0, 0);
        Host.Wait(0.05f);
        // Rotating 30 degrees further than the right thigh lowers the weight by 30/95, from 65/95
        // to 35/95, about 36.84.
        Assert.Equal(100f * 35 / 95, Host.Weight(model, "LDressForwardCorrection"), 3);
        Assert.Equal(100f * 35 / 95, Host.Weight(model, "DressForwardCombinedCorrection"), 3);
    }
}

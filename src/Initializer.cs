/*
 * Runs startup once: it registers the ad mediation adapter and sets MessagePack's default resolver
 * chain. It then creates and registers every model in ModelManager and connects the network client
 * to the user model. The flag is set only after the last step, so if any step throws, a later call
 * starts again from the top.
 */
using MessagePack.Resolvers;
using Model;
using UnityEngine;

public class Initializer
{
    private static bool initialized = false;

    public static void Initialize(GameObject gameObject)
    {
        if (initialized)
            return;

        GoogleMobileAds.Api.Mediation.AppLovin.AppLovin.Initialize();

        Debug.Log("Initialize Msgpack");
        // Initialize Msgpack
        CompositeResolver.RegisterAndSetAsDefault(GeneratedResolver.Instance, BuiltinResolver.Instance,
            AttributeFormatterResolver.Instance, PrimitiveObjectResolver.Instance);

        Debug.Log("Initialize MasterData");
        Model.ModelManager.SetData<Model.MasterData>(new MasterData());
        var user = new UserModel();
        Debug.Log("Initialize UserModel");
        Model.ModelManager.SetData<UserModel>(user);
        Debug.Log("Initialize ConfigModel");
        Model.ModelManager.SetData<ConfigModel>(new ConfigModel());
        Debug.Log("Setup AWS");
        // This call needs the UserModel instance just registered, so the user has to be created
        // before it.
        Network.AWSClient.Setup(gameObject, user);
        Debug.Log("Initialize MatchModel");
        Model.ModelManager.SetData<MatchModel>(new Model.MatchModel());
        Debug.Log("Initialize RankingModel");
        Model.ModelManager.SetData<RankingModel>(new Model.RankingModel());
        Debug.Log("Initialize ShopModel");
        Model.ModelManager.SetData<ShopModel>(new Model.ShopModel());

        Debug.Log("Initialize Complete");
        initialized = true;
    }
}

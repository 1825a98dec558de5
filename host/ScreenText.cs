// `screen`: what a player would see, as text: the ojisan and the home scene, each active panel
// with its texts, inputs, toggles, buttons and sprites, and what the device did.
using System.Linq;
using System.Text;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    static class ScreenText
    {
        /// <summary>
        /// Game lines come first and appear only while the Game object is active in the hierarchy.
        /// Panels, music, ads and device lines are printed in every case.
        /// </summary>
        public static string Print(Scene s)
        {
            var sb = new StringBuilder();
            sb.AppendLine($"== screen t={Time.time:0.0}");
            if (s.Game.activeInHierarchy)
            {
                sb.AppendLine($"ojisan: {Animation(s.Ojisan)} skin={s.Ojisan.skeleton.Skin?.Name}");
                if (s.Talk.activeInHierarchy) sb.AppendLine($"ojisan says: \"{s.Talk.GetComponent<Text>().text}\"");
                sb.AppendLine($"bird: {Animation(s.Bird)} skin={s.Bird.skeleton.Skin?.Name}");
                sb.AppendLine($"background: {s.Background.sprite?.name}");
                if (s.StoryFade.PlayingClip != null) sb.AppendLine($"fade: {s.StoryFade.PlayingClip}");
                if (s.Boost.isPlaying) sb.AppendLine("boost: on");
                // One line per Collider on each active walked object, so an object with two
                // colliders gives two lines. Positions are world x and y to two decimals.
                foreach (var c in s.Walk().Where(o => o.activeInHierarchy).SelectMany(o => o.GetComponents<Collider>()))
                    sb.AppendLine($"pickable: {c.name} at ({c.transform.position.x:0.00}, {c.transform.position.y:0.00})");
            }
            foreach (var panel in s.Panels.Where(p => p.activeInHierarchy))
            {
                sb.AppendLine($"[{panel.name}]");
                Dump(s, panel, panel, sb);
            }
            // The lecture animation that the reaction and claim panels show: the simulator's texts.
            if (s.Game.GetComponentInChildren<SekkyouSimulator>() is SekkyouSimulator sim && sim.IsPlaying())
                sb.AppendLine("lecture playing: " + string.Join(" ", sim.GetComponentsInChildren<Text>().Where(t => t.text != "").Select(t => $"\"{t.text}\"")));
            // Only playing sources whose key ends in "bgm" count. One at volume 0 or below is
            // still listed, marked muted.
            var music = s.Sounds.Where(p => p.Key.EndsWith("bgm") && p.Value.isPlaying).Select(p => p.Key + (p.Value.volume > 0 ? "" : " (muted)")).ToList();
            if (music.Count > 0) sb.AppendLine("music: " + string.Join(", ", music));
            sb.AppendLine("banner: " + (GoogleMobileAds.Api.AdScreen.BannerShown ? "shown" : "hidden"));
            if (GoogleMobileAds.Api.AdScreen.Showing != null) sb.AppendLine("ad on screen: " + GoogleMobileAds.Api.AdScreen.Showing);
            foreach (var url in UnityEngine.Application.OpenedURLs) sb.AppendLine("url opened: " + url);
            // Ordered by Id so the list does not depend on the dictionary's order.
            foreach (var n in LocalNotification.Scheduled.Values.OrderBy(n => n.Id))
                sb.AppendLine($"notification {n.Id} in {n.DelayMs / 1000}s: \"{n.Title}\" \"{n.Message}\"");
            foreach (var share in NativeShare.Shared)
                sb.AppendLine($"shared: \"{share.Subject}\" \"{share.Text}\" {share.MimeType} {share.File}");
            foreach (var saved in NativeGallery.Saved) sb.AppendLine($"saved to gallery: {saved}");
            return sb.ToString();
        }

        /// <summary>
        /// Only track 0 is read; "-" when nothing plays on it.
        /// </summary>
        static string Animation(SkeletonAnimation a) => a.state.GetCurrent(0)?.Animation.Name ?? "-";

        static void Dump(Scene s, GameObject panel, GameObject o, StringBuilder sb)
        {
            // A nested panel is left to its own section, which it gets when active. The root
            // passes because o equals panel there.
            if (o != panel && s.Panels.Contains(o)) return;
            var button = o.GetComponent<Button>();
            if (button != null)
            {
                // Only the first persistent call names the button; with none, the object name is
                // used.
                var call = button.onClick.PersistentCalls.FirstOrDefault();
                var labels = o.GetComponentsInChildren<Text>().Select(t => t.text).Where(t => t != "").ToList();
                sb.Append(call == null ? $"  button {o.name}" : $"  button {call.Target.GetType().Name}.{call.MethodName}{(call.Argument == null ? "" : " " + call.Argument)}");
                if (labels.Count > 0) sb.Append($" \"{string.Join(" ", labels)}\"");
                sb.AppendLine(s.WhyNot(button) is string why ? $" ({why})" : "");
                // A button's subtree is not walked further, since its texts already form the
                // label.
                return;
            }
            if (o.GetComponent<InputField>() is InputField input)
            {
                sb.AppendLine($"  input {o.name} \"{input.text}\"");
                // An input field's children are not walked, so only its text is listed.
                return;
            }
            // Toggle, text and image lines are not exclusive: one object can give all three before
            // its children.
            if (o.GetComponent<Toggle>() is Toggle toggle) sb.AppendLine($"  toggle {o.name} {(toggle.isOn ? "on" : "off")}");
            if (o.GetComponent<Text>() is Text text && text.text != "") sb.AppendLine($"  text {o.name} \"{text.text}\"");
            if (o.GetComponent<Image>() is Image image && image.sprite != null) sb.AppendLine($"  image {o.name} {image.sprite.name}");
            // Only children active themselves are walked; an inactive subtree is skipped whole.
            foreach (Transform child in o.transform)
                if (child.gameObject.activeSelf) Dump(s, panel, child.gameObject, sb);
        }
    }
}

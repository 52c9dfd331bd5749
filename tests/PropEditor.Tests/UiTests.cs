/*
 * Tests the mod's UI components by stepping EngineLoop frame by frame. Each test builds its
 * objects with Make or the local Rect and At helpers, then calls Step so the components start. It
 * then feeds text, pointer events, mouse input or direct calls, and checks the resulting text,
 * transforms, stored state or event counts. Many checks depend on frame counts, such as animations
 * or easing being midway after a few steps and finished after more.
 */
using System;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace PropEditor.Tests
{
    public class UiTests : ModTest
    {
        /// <summary>
        /// Builds a RectTransform with the given size and pivot. It is parented without keeping its
        /// world position when a parent is given.
        /// </summary>
        static RectTransform Rect(string name, Vector2 size, Vector2 pivot, Transform parent = null)
        {
            var rect = new GameObject(name).AddComponent<RectTransform>();
            if (parent != null) rect.SetParent(parent, false);
            (rect.sizeDelta, rect.pivot) = (size, pivot);
            return rect;
        }

        /// <summary>
        /// A plain Transform placed at world (x, y, 0).
        /// </summary>
        static Transform At(string name, float x, float y) { var t = new GameObject(name).transform; t.position = new Vector3(x, y, 0); return t; }

        [Fact]
        public void Number_fields_are_clamped_and_formatted_on_end_of_edit()
        {
            var field = Make<TMP_InputField>("数值");
            var limit = field.gameObject.AddComponent<限制写入浮点数>();
            EngineLoop.Step();
            // Results are rounded to two decimals and clamped to ±9999. "1,5" is read as 1.5,
            // while text that is not a number, or empty text, becomes "0" rather than "0.00".
            foreach (var (typed, shown) in new[] { ("3.14159", "3.14"), ("1,5", "1.50"), ("abc", "0"), ("", "0"), ("12345", "9999.00"), ("-12345", "-9999.00") })
            {
                EndEdit(field, typed);
                Assert.Equal(shown, field.text);
            }
            // A negative limit turns rounding off, so 2.125 is kept as typed.
            limit.maxDecimalPlaces = -1;
            EndEdit(field, "2.125");
            Assert.Equal("2.125", field.text);
            Assert.Equal(2.125f, limit.GetFloatValue());
        }

        [Fact]
        public void Marker_eases_to_the_chosen_body_part()
        {
            var menu = Make<菜单切换更改位置>("菜单");
            // Four options but only three targets, so "Tail" has no target.
            menu.myDropdown = Dropdown("部位", menu.transform, "Neck", "Body", "Arm", "Tail");
            (menu.头部, menu.躯干, menu.大臂, menu.位置更改目标) = (At("头", 0, 2), At("躯干", 0, 1), At("臂", 1, 1.5f), At("标记", 9, 9));
            EngineLoop.Step();
            // On the first frame, the marker jumps straight to the target of option 0, the head.
            Assert.Equal(new Vector3(0, 2, 0), menu.位置更改目标.position);

            menu.myDropdown.value = 2;
            // After picking Arm, the marker eases: three frames in, x is between 0 and 1, and ten
            // frames later it sits exactly on (1, 1.5, 0).
            EngineLoop.Step(3);
            Vector3 halfway = menu.位置更改目标.position;
            Assert.True(halfway.x > 0 && halfway.x < 1);
            EngineLoop.Step(10);
            Assert.Equal(new Vector3(1, 1.5f, 0), menu.位置更改目标.position);

            menu.myDropdown.value = 3;
            EngineLoop.Step(10);
            // Option 3 has no target, so the marker stays where it was.
            Assert.Equal(new Vector3(1, 1.5f, 0), menu.位置更改目标.position);
        }

        [Fact]
        public void Orbit_camera_turns_zooms_and_looks_at_the_target()
        {
            Transform target = At("目标", 0, 0);
            var cam = Make<第三人称视角类>("相机");
            (cam.target, cam.useSmooth, cam.transform.position) = (target, false, new Vector3(0, 0, -5));
            EngineLoop.SetScreenSize(1080, 1080);
            // Passes when the camera's forward vector is within 1e-4 of the direction to t.
            void LooksAt(Transform t) => Assert.True(Vector3.Distance(cam.transform.rotation * Vector3.forward, (t.position - cam.transform.position).normalized) < 1e-4f);
            EngineLoop.Step();
            Assert.True(cam.transform.position == new Vector3(0, 0, -5));

            EngineLoop.SetMousePosition(new Vector2(100, 100));
            EngineLoop.SetMouseButton(0, true);
            EngineLoop.Step();
            EngineLoop.SetMousePosition(new Vector2(200, 100));
            EngineLoop.Step();
            // A 100-pixel horizontal drag orbits around the vertical axis: x goes negative, y
            // stays 0, and the distance stays at 5.
            Assert.True(cam.transform.position.x < -0.4f && cam.transform.position.y == 0);
            Assert.Equal(5f, Vector3.Distance(cam.transform.position, target.position), 3);
            LooksAt(target);

            EngineLoop.SetMousePosition(new Vector2(200, -100000));
            EngineLoop.Step();
            // A huge vertical drag is clamped. y equals 5 × sin 60° ≈ 4.330, so pitch stops at 60
            // degrees.
            Assert.Equal(5f * Mathf.Sin(60 * Mathf.Deg2Rad), cam.transform.position.y, 3);
            EngineLoop.SetMouseButton(0, false);
            EngineLoop.Step();

            EngineLoop.SetScroll(10);
            EngineLoop.Step();
            // Scrolling in stops at a distance of 1, and scrolling out stops at 15.
            Assert.Equal(1f, Vector3.Distance(cam.transform.position, target.position), 3);
            EngineLoop.SetScroll(-100);
            EngineLoop.Step();
            Assert.Equal(15f, Vector3.Distance(cam.transform.position, target.position), 3);

            cam.ResetView();
            EngineLoop.Step();
            // ResetView gives 20 degrees of pitch at distance 5: (0, 5 sin 20°, 5 cos 20°) ≈ (0,
            // 1.710, 4.698).
            Assert.True(Vector3.Distance(new Vector3(0, 5 * Mathf.Sin(20 * Mathf.Deg2Rad), 5 * Mathf.Cos(20 * Mathf.Deg2Rad)), cam.transform.position) < 1e-3f);
            Transform other = At("别处", 3, 0);
            cam.SetTarget(other);
            EngineLoop.Step();
            LooksAt(other);
        }

        [Fact]
        public void Panel_toggle_shows_hides_and_remembers_its_state()
        {
            // A fresh key per run keeps PlayerPrefs values from earlier runs out of this test.
            string key = "测试面板_" + Guid.NewGuid();
            RectTransform panel = Rect("面板", new Vector2(100, 100), Vector2.zero);
            // Builds a new toggle bound to the same panel and key, then steps once so it applies
            // its starting state.
            物体切换状态w Toggle()
            {
                var t = Make<物体切换状态w>("开关");
                (t.指定物体, t.按钮图片, t.展开状态图片, t.关闭状态图片, t.状态存储键) = (panel, Make<Image>("图"), new Sprite { name = "开" }, new Sprite { name = "关" }, key);
                EngineLoop.Step();
                return t;
            }
            try
            {
                var first = Toggle();
                // With nothing stored yet, the panel starts shown with the open sprite.
                Assert.True(panel.gameObject.activeSelf);
                Assert.Equal("开", first.按钮图片.sprite.name);
                first.切换物体状态();
                Assert.False(panel.gameObject.activeSelf);
                Assert.Equal("关", first.按钮图片.sprite.name);

                var second = Toggle();
                // The second toggle reads the closed state that the first one stored.
                Assert.False(second.获取当前状态());
                second.使用动画效果 = true;
                second.展开UI();
                EngineLoop.Step(5);
                // With animation on, opening scales y up from 0. Five frames in, it is between 0
                // and 1, and after twenty more it is exactly 1.
                Assert.True(panel.gameObject.activeSelf && panel.localScale.y > 0 && panel.localScale.y < 1);
                EngineLoop.Step(20);
                Assert.Equal(1f, panel.localScale.y);
                second.关闭UI();
                EngineLoop.Step(5);
                // While the close animation runs the panel stays active, and it is deactivated
                // only at the end.
                Assert.True(panel.gameObject.activeSelf);
                EngineLoop.Step(20);
                Assert.False(panel.gameObject.activeSelf);

                // 重置状态 shows the panel at full scale at once and stores 1 under the key.
                second.重置状态();
                Assert.True(panel.gameObject.activeSelf);
                Assert.Equal(1f, panel.localScale.y);
                Assert.Equal(1, PlayerPrefs.GetInt(key));
            }
            finally
            {
                // Deletes the PlayerPrefs file kept under Folder so the key does not outlive the
                // test.
                File.Delete(Path.Combine(Folder, "PlayerPrefs.txt"));
            }
        }

        [Fact]
        public void Entries_are_added_before_the_plus_button_and_cleared()
        {
            var sorter = Make<实例化子ui自动排序>("排序");
            sorter.父级 = new GameObject("列表").transform;
            sorter.自动排列到最后 = new GameObject("加号").transform;
            sorter.自动排列到最后.SetParent(sorter.父级);
            sorter.实例化ui = new GameObject("条目");
            sorter.实例化ui.SetActive(false);
            EngineLoop.Step();

            // Each call clones the inactive template under 父级, activates it and places it before
            // the plus button.
            sorter.实例化数据UI();
            sorter.实例化数据UI();
            Assert.Equal(new[] { "条目(Clone)", "条目(Clone)", "加号" }, Array.ConvertAll(new[] { 0, 1, 2 }, i => sorter.父级.GetChild(i).name));
            Assert.True(sorter.父级.GetChild(0).gameObject.activeSelf);

            sorter.清空所有数据UI();
            // Unity's Destroy completes at the end of the frame, so a step is needed before
            // checking that only the plus button remains.
            EngineLoop.Step();
            Assert.Same(sorter.自动排列到最后, sorter.父级.GetChild(0));
            sorter.实例化ui = null;
            // A null template adds nothing.
            sorter.实例化数据UI();
            Assert.Equal(1, sorter.父级.childCount);
        }

        [Fact]
        public void Panel_drags_within_its_parent_and_resets()
        {
            RectTransform canvas = Rect("画布", new Vector2(800, 600), Vector2.zero);
            RectTransform panel = Rect("面板", new Vector2(200, 100), new Vector2(0.5f, 0.5f), canvas);
            panel.anchorMin = Vector2.zero;
            panel.anchoredPosition = new Vector2(200, 200);
            var drag = panel.gameObject.AddComponent<ui推拽脚本>();
            EngineLoop.Step();
            PointerEventData At(float x, float y) => new PointerEventData { position = new Vector2(x, y) };

            // Pointer movement carries over one to one: moving by (+50, +20) from (200, 200) puts
            // the panel at (250, 220).
            drag.OnBeginDrag(At(200, 200));
            drag.OnDrag(At(250, 220));
            Assert.Equal(new Vector2(250, 220), panel.anchoredPosition);
            drag.OnDrag(At(-2000, -2000));
            // The whole 200×100 panel stays inside the 800×600 parent, so with a centre pivot x is
            // kept within 100..700 and y within 50..550.
            Assert.Equal(new Vector2(100, 50), panel.anchoredPosition);
            drag.OnDrag(At(2000, 2000));
            drag.OnEndDrag(At(2000, 2000));
            Assert.Equal(new Vector2(700, 550), panel.anchoredPosition);

            drag.ResetPosition();
            // ResetPosition animates back to the starting (200, 200).
            EngineLoop.Step(20);
            Assert.Equal(new Vector2(200, 200), panel.anchoredPosition);
            Set(drag, "presetPositions", new[] { new Vector2(300, 100) });
            // Preset index 1 is outside the one-entry array, so nothing moves. Index 0 with false
            // moves to it at once.
            drag.ResetToPresetPosition(1, false);
            Assert.Equal(new Vector2(200, 200), panel.anchoredPosition);
            drag.ResetToPresetPosition(0, false);
            Assert.Equal(new Vector2(300, 100), panel.anchoredPosition);
            drag.ResetToCenter();
            EngineLoop.Step(20);
            // ResetToCenter gives (400, 300), the middle of the parent for this anchoring.
            Assert.Equal(new Vector2(400, 300), panel.anchoredPosition);

            drag.SetPosition(new Vector2(160, 300));
            // At x=160, the panel's gaps are 60 to the left edge, 540 to the right, and 250 to the
            // top and bottom. The left edge is nearest, so x becomes 100.
            drag.SnapToNearestEdge();
            EngineLoop.Step(20);
            Assert.Equal(new Vector2(100, 300), panel.anchoredPosition);

            Set(drag, "smoothDrag", true);
            drag.SetPosition(new Vector2(400, 300));
            drag.OnBeginDrag(At(400, 300));
            drag.OnDrag(At(475, 300));
            drag.OnDrag(At(550, 300));
            drag.OnEndDrag(At(550, 300));
            EngineLoop.Step(50);
            // With smoothDrag on, the panel trails the pointer and settles within 0.5 of (550,
            // 300).
            Assert.True(Vector2.Distance(new Vector2(550, 300), panel.anchoredPosition) < 0.5f);

            Set(drag, "smoothDrag", false);
            panel.pivot = Vector2.zero;
            drag.SetPosition(new Vector2(2000, 2000));
            // With a zero pivot, the upper limits become (800 − 200, 600 − 100) = (600, 500).
            Assert.Equal(new Vector2(600, 500), panel.anchoredPosition);

            drag.SetDragEnabled(false);
            drag.OnBeginDrag(At(0, 0));
            drag.OnDrag(At(50, 50));
            // With dragging disabled, the drag events leave the panel where it was.
            Assert.Equal(new Vector2(600, 500), panel.anchoredPosition);

            // Anchored at the parent's centre, as panels usually are.
            RectTransform centred = Rect("居中面板", new Vector2(200, 100), new Vector2(0.5f, 0.5f), canvas);
            var fromCentre = centred.gameObject.AddComponent<ui推拽脚本>();
            EngineLoop.Step();
            // Anchored at the centre, positions are measured from the middle: x can run from −300
            // to 300. At −240 the left gap is 60, so the panel snaps to −300.
            fromCentre.SetPosition(new Vector2(-240, 0));
            fromCentre.SnapToNearestEdge();
            EngineLoop.Step(20);
            Assert.Equal(new Vector2(-300, 0), centred.anchoredPosition);
            fromCentre.ResetToCenter();
            EngineLoop.Step(20);
            Assert.Equal(Vector2.zero, centred.anchoredPosition);
        }

        [Fact]
        public void Clicks_double_clicks_and_long_presses()
        {
            var click = Make<ui点击事件>("按钮");
            Image image = click.gameObject.AddComponent<Image>();
            int single = 0, twice = 0, held = 0, heldStart = 0, heldEnd = 0;
            click.OnSingleClick.AddListener(() => single++);
            click.OnDoubleClick.AddListener(() => twice++);
            click.OnLongPress.AddListener(() => held++);
            click.OnLongPressStart.AddListener(() => heldStart++);
            click.OnLongPressEnd.AddListener(() => heldEnd++);
            EngineLoop.Step();
            var e = new PointerEventData();
            click.OnPointerClick(e);
            click.OnPointerClick(e);
            // In the default mode, each click counts as a single click right away.
            Assert.Equal(2, single);
            EngineLoop.Step(10);
            // Ten frames after the clicks, the image colour is white.
            Assert.Equal(Color.white.ToString(), image.color.ToString());

            click.SetClickMode(ClickMode.DoubleClick);
            click.OnPointerClick(e);
            EngineLoop.Step(20);
            click.OnPointerClick(e);
            // Clicks 20 frames apart are not a double click, but one 5 frames after the previous
            // click is, so the window lies between those two gaps.
            Assert.Equal(0, twice);
            EngineLoop.Step(5);
            click.OnPointerClick(e);
            Assert.Equal(1, twice);

            click.SetClickMode(ClickMode.LongPress);
            click.OnPointerDown(e);
            EngineLoop.Step(5);
            click.OnPointerUp(e);
            click.OnPointerClick(e);
            // A press released after 5 frames is not a long press, and the click that follows
            // counts as a single click.
            Assert.Equal((3, 0), (single, held));
            click.OnPointerDown(e);
            EngineLoop.Step(45);
            click.OnPointerUp(e);
            click.OnPointerClick(e);
            // Holding for 45 frames fires the long press once, with start and end events, and the
            // click that follows is not counted.
            Assert.Equal((3, 1, 1, 1), (single, held, heldStart, heldEnd));

            Set(click, "triggerLongPressOnUp", true);
            click.OnPointerDown(e);
            EngineLoop.Step(45);
            // With triggerLongPressOnUp set, the long press waits for the release instead of
            // firing during the hold.
            Assert.Equal(1, held);
            click.OnPointerUp(e);
            Assert.Equal((2, 2), (held, heldEnd));
            Set(click, "triggerLongPressOnUp", false);

            Set(click, "continuousLongPress", true);
            click.OnPointerDown(e);
            EngineLoop.StepUntil(() => held > 2);
            Assert.Equal(3, held);
            EngineLoop.Step(5 * 4);
            int repeated = held;
            click.OnPointerUp(e);
            EngineLoop.Step(25);
            // With continuousLongPress, the event keeps repeating after the first fire: twenty
            // more frames add 4, one every 5 frames. Nothing more fires after the release.
            Assert.Equal(3 + 4, repeated);
            Assert.Equal(repeated, held);
        }
    }
}

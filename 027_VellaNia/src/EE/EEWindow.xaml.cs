using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Threading;
using System.Xml;
using System.Xml.Linq;

namespace VellaNia.EE
{
    /// <summary>
    /// Interaction logic for EEWindow.xaml
    /// </summary>
    public partial class EEWindow : Window
    {
        /// <summary>
        /// Each key is a button's Content string, so Button_Click looks up the head center by that
        /// text; the keys and button captions must match exactly or the lookup throws.
        /// </summary>
        private Dictionary<string, Point> m_headCenters = new Dictionary<string, Point>();
        /// <summary>
        /// Parsed once from animationDataStrings in populateData; each click uses element 0 only.
        /// </summary>
        private InkAnimationData[] m_animations;
        private DispatcherTimer timer = new DispatcherTimer();
        /// <summary>
        /// Instances added by Button_Click and advanced on every tick; removed once IsComplete is
        /// true.
        /// </summary>
        private List<AnimationInstance> m_instances = new List<AnimationInstance>();

        #region animation strings
        string[] animationDataStrings = 
        {
            "<InkAnimation FadeTime=\"3\"><PenData Red=\"255\" Green=\"0\" Blue=\"0\" Width=\"3\" /><TimedStroke Data=\"867.562 355 340 867.562 355 340 900.9285 355 339 900.9285 356 339 917.6105 357 339 917.6105 359 339 934.2771 362 339 934.2771 364 339 934.2771 366 338 950.9437 368 337 967.6648 369 337 967.6648 371 336 984.3504 372 335 984.3504 374 334 1001.0328 375 333 1001.0328 376 331 1017.7148 377 329 1017.7148 378 327 1034.3997 380 323 1034.3997 381 321 1051.0842 381 319 1051.0842 381 316 1067.768 382 313 1067.768 383 309 1084.45 384 306 1084.45 384 302 1101.1353 384 299 1101.1353 384 296 1101.1353 384 294 1117.8019 384 291 1117.8019 384 288 1134.4853 384 286 1134.4853 383 284 1151.1852 382 282 1151.1852 380 279 1167.869 380 278 1167.869 379 276 1184.5528 377 274 1184.5528 376 273 1201.2377 374 271 1201.2377 373 271 1217.9212 371 269 1217.9212 370 269 1234.6046 369 268 1234.6046 366 267 1251.2884 364 266 1251.2884 363 266 1267.9726 360 264 1267.9726 358 264 1284.6564 357 263 1284.6564 355 263 1301.3424 351 263 1301.3424 350 263 1301.3424 348 263 1318.009 345 263 1318.009 343 263 1334.7082 339 263 1334.7082 336 263 1351.3934 333 263 1351.3934 331 264 1368.0772 328 266 1368.0772 325 268 1384.7578 322 272 1384.7578 319 273 1401.4456 316 277 1401.4456 313 279 1418.1265 311 281 1418.1265 309 285 1434.8125 308 288 1434.8125 306 292 1451.4945 304 296 1451.4945 303 299 1468.1786 303 303 1468.1786 302 306 1484.8628 302 308 1484.8628 302 310 1501.5448 302 313 1501.5448 302 314 1501.5448 302 317 1518.2114 302 319 1518.2114 302 321 1534.9146 304 324 1534.9146 305 326 1551.5973 307 329 1551.5973 309 331 1568.2822 310 333 1568.2822 313 335 1584.9656 314 338 1584.9656 317 340 1601.6513 320 343 1601.6513 322 343 1618.3354 326 346 1618.3354 329 347 1635.0171 332 348 1635.0171 335 348 1651.7001 339 349 1651.7001 341 349 1668.385 344 349 1668.385 347 349 1685.0688 351 349 1685.0688 353 349 1685.0688 356 349 1701.7545 360 349 1701.7545 363 348 1718.4211 365 347 1718.4211 368 346 1735.1217 371 345 1735.1217 374 343 1751.8063 376 342 1751.8063 379 341 1768.4879 381 340 1768.4879 383 338 1785.1742 385 337 1785.1742 386 335 1801.8555 388 332 1801.8555 388 331 1818.5426 388 327 1818.5426 388 327 \"/></InkAnimation>"
        };

        #endregion

        public EEWindow()
        {
            // Runs before InitializeComponent, so the head centers and parsed animations are ready
            // before any button can be clicked.
            populateData();


            InitializeComponent();

            // A 20 ms tick gives about 50 updates a second; each tick reads elapsed time from the
            // instance, so the animation speed does not depend on this interval.
            timer.Interval = TimeSpan.FromMilliseconds(20);
            timer.Tick += timer_Tick;
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            // Finished instances are collected and removed after the loop, because removing from
            // m_instances while enumerating it would throw.
            List<AnimationInstance> completeInstances = new List<AnimationInstance>();

            foreach (var instance in m_instances)
            {
                if (!instance.started)
                {
                    // This instance has not run yet, start it
                    instance.Start();
                }

                InkAnimationData animation = instance.animation;

                // A stroke is added to the canvas on the first tick after its start time and only
                // grows or fades on later ticks, so it takes one extra tick before it begins
                // drawing points.
                foreach (TimedStrokeData stroke in animation.Strokes)
                {
                    // Stroke timestamps and this value share one scale; fade is compared as
                    // FadeTime * 1000, so they are read as milliseconds.
                    double timeValue = instance.GetTimeValue();

                    if (timeValue > stroke.StartTime)
                    {
                        if (!stroke.StrokeAdded)
                        {
                            inkCanvas.Strokes.Add(stroke.Stroke);
                            stroke.StrokeAdded = true;
                        }
                        else
                        {
                            // Returns false once fading leaves only one point, at which point the
                            // whole stroke is taken off the canvas.
                            bool updated = stroke.UpdateStrokeToTime(timeValue, animation.FadeTime);
                            if (!updated)
                            {
                                // If we are fading and we hit too few points. Remove the stroke from the canvas.
                                inkCanvas.Strokes.Remove(stroke.Stroke);
                            }
                        }
                    }
                    
                }

                // If this instances is complete, then add it to our list
                if (instance.IsComplete)
                {
                    completeInstances.Add(instance);
                }
            }

            // REmove all the complete instances
            foreach (var inst in completeInstances)
            {
                m_instances.Remove(inst);
            }
        }

        private int _instanceCount()
        {
            return m_instances.Count;
        }

        private AnimationInstance this[int i]
        {
            get
            {
                return m_instances[i];
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Add an animation
            string animName = (sender as Button).Content as string;

            // Throws KeyNotFoundException if a button's text has no entry in m_headCenters.
            Point animLoc = m_headCenters[animName];
            // Member 03 is the anchor: the recorded animation was positioned for that head, and
            // other members are placed relative to it.
            Point adLoc = m_headCenters["Member 03"];

            // The head offset from Member 03 is scaled by 1.35 and then shifted by (335, 310). For
            // Member 01, (910-512, 206-464) = (398, -258), which scales to (537.3, -348.3) and
            // ends at (872.3, -38.3).
            Point animTransform = new Point(animLoc.X - adLoc.X, animLoc.Y - adLoc.Y);
            animTransform = new Point(animTransform.X * 1.35, animTransform.Y * 1.35);
            animTransform.Offset(335, 310);

            // Every button replays the same animation at its own offset; repeated clicks stack up
            // independent instances.
            AnimationInstance instance = new AnimationInstance(animTransform, m_animations[0]);
           
            m_instances.Add(instance);
        }

        #region datalayout
        // Function to generate custom data.
        private void populateData()
        {
            // Generate all the head center points
            m_headCenters["Member 01"] = new Point(910, 206);
            m_headCenters["Member 02"] = new Point(866, 244);
            m_headCenters["Member 03"] = new Point(512, 464);
            m_headCenters["Member 04"] = new Point(536, 232);
            m_headCenters["Member 05"] = new Point(170, 242);
            m_headCenters["Member 06"] = new Point(656, 154);
            m_headCenters["Member 07"] = new Point(732, 238);
            m_headCenters["Member 08"] = new Point(362, 242);
            m_headCenters["Member 09"] = new Point(306, 494);
            m_headCenters["Member 10"] = new Point(830, 196);
            m_headCenters["Member 11"] = new Point(208, 198);
            m_headCenters["Member 12"] = new Point(950, 264);
            m_headCenters["Member 13"] = new Point(688, 392);
            m_headCenters["Member 14"] = new Point(418, 256);
            m_headCenters["Member 15"] = new Point(822, 494);
            m_headCenters["Member 16"] = new Point(248, 240);
            m_headCenters["Member 17"] = new Point(462, 206);
            m_headCenters["Member 18"] = new Point(106, 170);
            m_headCenters["Member 19"] = new Point(770, 198);
            m_headCenters["Member 20"] = new Point(346, 178);
            m_headCenters["Member 21"] = new Point(266, 174);
            m_headCenters["Member 22"] = new Point(72, 232);
            m_headCenters["Member 23"] = new Point(664, 252);
            m_headCenters["Member 24"] = new Point(804, 250);
            m_headCenters["Member 25"] = new Point(598, 228);
            m_headCenters["Member 26"] = new Point(118, 250);
            m_headCenters["Member 27"] = new Point(132, 444);
            m_headCenters["Member 28"] = new Point(958, 554);
            m_headCenters["Member 29"] = new Point(400, 566);
            m_headCenters["Member 30"] = new Point(296, 248);
            m_headCenters["Member 31"] = new Point(500, 260);

            // There is one parsed animation for each XML string, and the order stays the same.
            m_animations = new InkAnimationData[animationDataStrings.Length];

            for (int i = 0; i < animationDataStrings.Length; i++)
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(System.Xml.XmlReader.Create(new StringReader(animationDataStrings[i])));
                // FirstChild is taken as the InkAnimation root; this holds only while the strings
                // carry no XML declaration or leading comment.
                m_animations[i] = InkAnimationData.FromXml(doc.FirstChild);
            }

        }
        #endregion

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Ticks start only once the window is shown, and Closing stops them so the timer no
            // longer updates the canvas after the window is gone.
            timer.Start();
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            timer.Stop();
        }
    }


}

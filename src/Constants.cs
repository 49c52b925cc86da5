/*
 * Holds the installer's version keys as static strings. RegistryReader appends VERSION_CC, the
 * dotted names and the bare years to the InDesign.Application. class key prefix to look up each
 * installed version.
 */
using System;

namespace PreviewIndSetup
{
    public struct Constants
    {
        public static String VERSION_CS4 = "CS4";
        public static String VERSION_CS5 = "CS5";
        public static String VERSION_CS55 = "CS55";
        public static String VERSION_CS55_DOT = "CS5.5";
        public static String VERSION_CS6 = "CS6";
        public static String VERSION_CC = "CC";
        public static String VERSION_CC_X64 = "CCX64";
        public static String VERSION_CC14 = "CC14";
        public static String VERSION_CC14_X64 = "CC14X64";
        public static String VERSION_CC14_DOT = "CC.2014";
        public static String VERSION_CC15 = "CC15";
        public static String VERSION_CC15_X64 = "CC15X64";
        public static String VERSION_CC15_DOT = "CC.2015";
        public static String VERSION_CC17_X64 = "CC17X64";
        public static String VERSION_CC17_DOT = "CC.2017";
        public static String VERSION_CC18_X64 = "CC18x64";
        public static String VERSION_CC18_DOT = "CC.2018";
        public static String VERSION_CC19_X64 = "CC19x64";
        public static String VERSION_CC19_DOT = "CC.2019";
        /// <summary>
        /// From 2020 on the suffix is the bare year, so the class key reads
        /// InDesign.Application.2020, and these years have no separate _X64 name.
        /// </summary>
        public static String VERSION_CC20_DOT = "2020";
        public static String VERSION_CC21_DOT = "2021";
        public static String VERSION_CC22_DOT = "2022";
        public static String VERSION_CC23_DOT = "2023";
    }
}

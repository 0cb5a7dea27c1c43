/*
 * Lists the display modes, feed source kinds and enclosure kinds used by social activities and
 * their filters.
 */
using System.Collections.Generic;

namespace DalsaBex.SocialReader
{
     public enum DisplayModeOptions
    {
        None,List,Panorama
    }

     public  enum Source
     {
         Facebook,Twitter,RSS,Atom
     }

     public enum EnclosureOptions
     {
         None,Image,Video,Link
     }
}

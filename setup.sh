#!/usr/bin/env bash
# Installs what the build, both games and the tests need on a new Debian machine.
set -e
cd "$(dirname "$0")"
export DEBIAN_FRONTEND=noninteractive
apt-get update -q
apt-get install -y -q xvfb xauth xdotool imagemagick libgl1-mesa-dri libsdl2-2.0-0 libopenal-dev \
    libfreeimage-dev libfreetype-dev fontconfig fonts-dejavu-core ffmpeg
# The content builder runs ffmpeg and ffprobe under these names
mkdir -p /usr/local/bin
ln -sf "$(command -v ffmpeg)" /usr/local/bin/mgcb-ffmpeg
ln -sf "$(command -v ffprobe)" /usr/local/bin/mgcb-ffprobe
dotnet tool restore

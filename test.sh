#!/usr/bin/env bash
# Starts the site with start.sh, checks its pages and uploads over HTTP, and stops it.
cd "$(dirname "$0")"
setsid ./start.sh &
site=$!
trap 'kill -- -$site' EXIT
u=http://127.0.0.1:8080
for i in $(seq 300); do curl -sf -o /dev/null $u/Home/About && break; kill -0 $site || exit 1; sleep 1; done
pass=0 fail=0
check() {
    if [[ $3 == *$2* ]]; then ((pass++)); else ((fail++)); echo "FAIL $1: $3"; fi
}
post() { curl -s --data-urlencode "ImageData=$1" $u/Upload/ImageAct; }

r=$(post 'data:image/png;base64,iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==')
check upload '"Msg":"图片上传成功！1KB"' "$r"
url=$(sed 's/.*"Url":"\([^"]*\)".*/\1/' <<< "$r")
check 'saved image' PNG "$(curl -s $u$url | head -c 4)"
check 'no image' '"Msg":"请选择要上传的JPG/PNG图片！"' "$(post '')"
check 'other type' '"Msg":"仅支持JPG/PNG/GIF类型图片文件！"' "$(post 'data:text/plain;base64,aGk=')"
check 'not an image' 'An error occurred while processing your request.' "$(post 'data:image/png;base64,AAAA')"
check 'home page' '<input type="file"*/Upload/ImageAct' "$(curl -s $u/)"
check about 'Your application description page.' "$(curl -s $u/Home/About)"
check contact 'Your contact page.' "$(curl -s $u/Home/Contact)"

echo "$pass passed, $fail failed"
((fail == 0))
